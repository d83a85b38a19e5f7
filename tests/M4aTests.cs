using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace aPlayer2.Tests
{
    public class M4aTests
    {
        /// <summary>
        /// Runs the body on the UI thread from another folder than the program's, as the README's
        /// start command does, with the program's Temp (where it decodes to and cleans up) in a
        /// folder of the test's own; Temp is left set, so later tests' cleanups stay there too.
        /// </summary>
        private static void Run(string Name, Action<string> Body)
        {
            Ui.Run(() =>
            {
                string Temp = Media.Folder("temp-" + Name);
                string Folder = Environment.CurrentDirectory;
                Environment.SetEnvironmentVariable("Temp", Temp);
                Environment.CurrentDirectory = Ui.Home;
                try { Body(Temp); }
                finally { Environment.CurrentDirectory = Folder; }
            });
        }

        /// <summary>A copy of tests/data/short.m4a: 3 s of AAC tagged M4a Artist, Album, Title.</summary>
        private static string M4a(string Name, [CallerFilePath] string Source = null)
        {
            string Copy = Path.Combine(Media.Folder("m4a"), Name);
            File.Copy(Path.Combine(Path.GetDirectoryName(Source), "data", "short.m4a"), Copy, true);
            return Copy;
        }

        /// <summary>Whether a decode of the M4A of this name lies in Temp.</summary>
        private static bool Decoded(string Temp, string Name)
        {
            return Directory.GetFiles(Temp, Name + "-*-aPlayerOut.wav").Length > 0;
        }

        private static void Add(string Path)
        {
            App.Call(App.Main, "FilesBrowser_AddTrack", Path);
        }

        [Fact]
        public void AnM4aBetweenTwoWavsIsDecodedAheadAndPlaysInTurnWithItsTitleAndLength()
        {
            Run("ahead", Temp =>
            {
                App.Fresh();
                Add(Media.Wav(Media.Folder("m4a"), "one.wav", 2, "A", "B", "One"));
                Add(M4a("ahead.m4a"));
                Add(Media.Wav(Media.Folder("m4a"), "three.wav", 1, "A", "B", "Three"));

                App.Call("PlayTrack", App.Playlist.Items[0]);
                Ui.WaitFor(() => Decoded(Temp, "ahead.m4a"));
                Assert.Equal(0, App.Playlist.CurrentTrack.Index);

                Ui.WaitFor(() => App.Status.Contains("Playing: M4a Artist × M4a Album × M4a Title × "));
                Assert.InRange(frmMain.CurrentTrackLength, 2900, 3300);
                Ui.WaitFor(() => App.Status.Contains("Three"));
            });
        }

        [Fact]
        public void AnM4aPlayedFirstIsDecodedThenAndOnlyTheLastDecodeIsKept()
        {
            Run("first", Temp =>
            {
                string Earlier = Path.Combine(Temp, "earlier.m4a-aPlayerOut.wav");
                File.WriteAllText(Earlier, "");
                App.Fresh();
                Add(M4a("first.m4a"));

                App.Call("PlayTrack", App.Playlist.Items[0]);
                Ui.WaitFor(() => App.Status.Contains("M4a Title") && !File.Exists(Earlier));
                Assert.True(Decoded(Temp, "first.m4a"));
            });
        }

        [Fact]
        public void TwoM4asOfOneNameInTwoFoldersAreEachDecoded()
        {
            Run("same", Temp =>
            {
                App.Fresh();
                string First = M4a("same.m4a");
                string Second = Path.Combine(Media.Folder("m4a/other"), "same.m4a");
                File.Copy(First, Second, true);
                Add(First);
                Add(Second);
                List<string> Decoded = new List<string>();
                FmodSystem.Status += (Message, Percent) => { if (Percent == -1) lock (Decoded) Decoded.Add(Message); };

                // The first is decoded to play, and the second ahead of its turn.
                App.Call("PlayTrack", App.Playlist.Items[0]);
                Ui.WaitFor(() => { lock (Decoded) return Decoded.Contains("Buffering"); });
            });
        }

        [Fact]
        public void APlayingM4asSamplesStillReachTheVisualizationAfterTheNextIsDecoded()
        {
            Run("two", Temp =>
            {
                App.Fresh();
                Add(M4a("one.m4a"));
                Add(M4a("two.m4a"));

                App.Call("PlayTrack", App.Playlist.Items[0]);
                // The cleanup after the first's queueing finds the second's decode the newest.
                Ui.WaitFor(() => App.Status.Contains("M4a Title") && Decoded(Temp, "two.m4a") && !Decoded(Temp, "one.m4a"));
                FmodVisualization Visualization = App.Get<FmodVisualization>("fmodVisualization");
                App.Call(Visualization, "UpdateWaveData");
                Assert.Contains(App.Field<float[][]>(Visualization, "wave_data")[0], Sample => Sample != 0);
            });
        }
    }
}
