/*
 * Exercises playback in the main window through its buttons, menus, status bar, volume slider, key
 * hook and Last.fm settings, each test running on the UI thread from a fresh start. Tracks fills
 * the Default playlist with generated WAV files whose album and title carry their index, so
 * WaitPlaying can tell tracks apart by the text the main window shows. Drag and Press drive
 * controls through their own handlers, while Playing and FmodChannelVolume ask FMOD's channels
 * directly rather than the program's state. The Last.fm test pairs EnableLastFm with a local
 * Server that answers handshakes and records each request, so the submitted query strings can be
 * compared.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Gma.UserActivityMonitor;
using OpenPandora;
using Xunit;

namespace aPlayer2.Tests
{
    public class PlaybackTests
    {
        /// <summary>
        /// A fresh start with WAV tracks of the given lengths in the Default playlist.
        /// </summary>
        internal static PlayList Tracks(params double[] Seconds)
        {
            // App.Fresh runs first so the playlist holds only the tracks made here; the artist is
            // the same for all and only album and title vary.
            App.Fresh();
            string Folder = Media.Folder("playback");
            for (int i = 0; i < Seconds.Length; i++)
            {
                // Tracks(3, 2, 2) gives track0.wav of 3 s tagged Artist, Album 0, Title 0, then
                // track1.wav and track2.wav of 2 s each.
                App.Playlist.AddFromPath(Media.Wav(Folder, "track" + i + ".wav", Seconds[i], "Artist", "Album " + i, "Title " + i));
            }
            return App.Playlist;
        }

        internal static void WaitPlaying(int Track)
        {
            // Both checks are needed: the shown text alone does not tell that sound is coming out.
            // For Track 1 the text must be exactly "Artist × Album 1 × Title 1".
            Ui.WaitFor(() => FmodSystem.IsPlaying && frmMain.CurrentTrackText == "Artist × Album " + Track + " × Title " + Track);
        }

        internal static void Press(string Button)
        {
            // PerformClick raises the button's Click as a user click would, so the main window's
            // own handler runs.
            App.Get<CommandButton>(Button).PerformClick();
        }

        /// <summary>
        /// A drag on a control: the button goes down near its left end, the pointer moves to a
        /// fraction of its width while the program follows it, and the button comes up.
        /// </summary>
        internal static void Drag(Control Target, double Fraction)
        {
            // The event args carry only the start point, X of 2 at mid-height; where the drag goes
            // is given to the program solely through Cursor.Position.
            MouseEventArgs Args = new MouseEventArgs(MouseButtons.Left, 1, 2, Target.Height / 2, 0);
            Cursor.Position = Target.PointToScreen(new Point(2, Target.Height / 2));
            App.Call(Target, "OnMouseDown", Args);
            // Pumping lets the program see the cursor at each spot; Fraction 0.75 on a 200-pixel
            // control moves it to x = 150.
            Ui.Pump(100);
            Cursor.Position = Target.PointToScreen(new Point((int)(Target.Width * Fraction), Target.Height / 2));
            Ui.Pump(150);
            // The release reuses the press's args, so the end position reaching the program is the
            // cursor's.
            App.Call(Target, "OnMouseUp", Args);
            Ui.Pump(50);
        }

        [Fact]
        public void TracksPlayOneAfterAnotherWithTheControlsAndTheStatusBar()
        {
            Ui.Run(() =>
            {
                PlayList Playlist = Tracks(3, 2, 2);

                // A double click plays the selected track, the first when none is selected.
                App.Call(Playlist, "listPlaylist_DoubleClick", Playlist, EventArgs.Empty);
                WaitPlaying(0);
                Playlist.Items[0].Selected = true;
                App.Call(Playlist, "listPlaylist_DoubleClick", Playlist, EventArgs.Empty);
                WaitPlaying(0);
                // The first track was made 3 s long, and GetLength in milliseconds returns an
                // unsigned value, hence 3000u.
                Assert.Equal(3000u, FmodSystem.GetLength(FMOD.TIMEUNIT.MS));
                // The status shows the bitrate and then a position starting with 00:0, that is
                // under ten seconds in.
                Ui.WaitFor(() => App.Status.StartsWith("Playing: Artist × Album 0 × Title 0 × 128kbps × 00:0"));

                // Pause holds the position, play resumes from it.
                Press("buttonPlay");
                Assert.True(FmodSystem.Pause);
                // Held is read right after the pause, and 300 ms of pumping must leave it
                // unchanged.
                int Held = FmodSystem.Position;
                Ui.Pump(300);
                Assert.Equal(Held, FmodSystem.Position);
                Press("buttonPlay");
                Ui.WaitFor(() => FmodSystem.Position > Held);

                // At its end the next track follows by itself.
                WaitPlaying(1);
                // CurrentTrack follows the automatic advance too, not only the buttons.
                Assert.Same(Playlist.Items[1], Playlist.CurrentTrack);

                Press("buttonNext");
                WaitPlaying(2);
                App.Click("previousToolStripMenuItem");
                WaitPlaying(1);

                Press("buttonStop");
                // Stop must end playback at once and put "Stopped|" at the start of the status.
                Assert.False(FmodSystem.IsPlaying);
                Assert.StartsWith("Stopped|", App.Status);

                // Play after Stop starts the current track again; the menu toggles pause too.
                App.Click("PlayToolStripMenuItem");
                WaitPlaying(1);
                App.Click("PlayToolStripMenuItem");
                Assert.True(FmodSystem.Pause);

                // Random may pick any track, so the wait uses whichever became current; waiting on
                // !Pause shows it also ends the pause set just before.
                Press("buttonRandom");
                Ui.WaitFor(() => !FmodSystem.Pause);
                WaitPlaying(Playlist.CurrentTrack.Index);
            });
        }

        [Fact]
        public void DraggingTheStatusBarSeeks()
        {
            Ui.Run(() =>
            {
                // A 10 s track, so 0.75 of the bar's width maps to about 7500 ms; the range 7000
                // to 8500 allows for pixel rounding and playback during the pumps.
                Tracks(10);
                Press("buttonPlay");
                WaitPlaying(0);

                ToolStripProgressBar Bar = null;
                // The wait covers the progress bar not being in the strip yet when playback
                // starts.
                Ui.WaitFor(() => (Bar = App.Get<StatusStrip>("statusStripMain").Items.OfType<ToolStripProgressBar>().FirstOrDefault()) != null);
                Drag(Bar.ProgressBar, 0.75);

                Assert.False(FmodSystem.Pause);
                Assert.InRange(FmodSystem.Position, 7000, 8500);
                // The bar's value catches up with the seek by itself, so it is waited for rather
                // than read.
                Ui.WaitFor(() => Bar.Value >= 70);

                // Dragged on past the bar's end, the track stays where the drag left the bar.
                Drag(Bar.ProgressBar, 1.2);
                Assert.True(FmodSystem.IsPlaying);
                Assert.InRange(FmodSystem.Position, 0, 1500);
            });
        }

        [Fact]
        public void CrossfadeStartsTheNextTrackTwoSecondsBeforeTheEnd()
        {
            Ui.Run(() =>
            {
                // Lengths 2.5, 6 and 3 s: with the next track starting two seconds before the end,
                // the first ends about 0.5 s in, which the range 500 to 1000 checks.
                Tracks(2.5, 6, 3);
                App.Click("crossfadeToolStripMenuItem");
                Assert.True(App.Get<ToolStripMenuItem>("crossfadeToolStripMenuItem").Checked);

                int EndedAt = -1;
                bool Overlapped = false;
                DateTime FadeStart = DateTime.MaxValue;
                // EndOfTrack records where and when the fade starts; QueuedTrack checks that FMOD
                // channels 0 and 1 both play, the outgoing and incoming tracks overlapping.
                FmodSystem.EndOfTrack += () => { EndedAt = FmodSystem.Position; FadeStart = DateTime.Now; };
                FmodSystem.QueuedTrack += () => Overlapped = Playing(0) && Playing(1);
                Press("buttonPlay");
                WaitPlaying(1);

                // The first track ends at its sync point, and the second fades in over two seconds.
                Assert.InRange(EndedAt, 500, 1000);
                Assert.True(Overlapped);
                // Time since the end event stands for the length of the fade, about two seconds.
                Assert.InRange((DateTime.Now - FadeStart).TotalMilliseconds, 1500, 3000);
                Assert.False(Playing(0) && Playing(1));
                // After the fade the playing channel must be back at the set volume, not left
                // partway.
                Assert.Equal(FmodSystem.Volume, FmodChannelVolume());
                Assert.True(Properties.Settings.Default.CrossfadeEnabled);

                // Turned off in the next fade, the incoming track plays on at full volume.
                Ui.WaitFor(() => App.Field<System.Timers.Timer>(typeof(FmodSystem), "FadeTimer").Enabled);
                App.Click("crossfadeToolStripMenuItem");
                Ui.Pump(1500);
                Assert.True(FmodSystem.IsPlaying);
                Assert.Equal("Artist × Album 2 × Title 2", frmMain.CurrentTrackText);
                Assert.Equal(FmodSystem.Volume, FmodChannelVolume());
            });
        }

        [Fact]
        public void WithCrossfadeATrackPlayedAfterTheLastOneEndedShowsAndIsFollowed()
        {
            Ui.Run(() =>
            {
                // One 4 s track, with crossfade turned on below.
                PlayList Playlist = Tracks(4);
                App.Click("crossfadeToolStripMenuItem");
                Press("buttonPlay");
                WaitPlaying(0);

                // Cleared while its track plays, the playlist has nothing to follow it, and the track ends.
                Playlist.Clear();
                Ui.WaitFor(() => !FmodSystem.IsPlaying);
                string Folder = Media.Folder("playback");
                for (int i = 1; i <= 2; i++)
                {
                    // Tracks 1 and 2 are 2.5 and 3.5 s long (1.5 + i), with the file names Tracks
                    // would give them.
                    Playlist.AddFromPath(Media.Wav(Folder, "track" + i + ".wav", 1.5 + i, "Artist", "Album " + i, "Title " + i));
                }
                App.Call("PlayTrack", Playlist.Items[0]);
                // The played track must show and then the next must follow, after crossfade had
                // been left with nothing to fade to.
                WaitPlaying(1);
                WaitPlaying(2);
            });
        }

        private static bool Playing(int Index)
        {
            // Asks FMOD itself by channel index, so the answer does not depend on what the program
            // thinks is playing.
            FMOD.Channel Channel = new FMOD.Channel();
            bool IsPlaying = false;
            FmodSystem.Fmod.getChannel(Index, ref Channel);
            Channel.isPlaying(ref IsPlaying);
            return IsPlaying;
        }

        /// <summary>
        /// The volume the playing channel was given.
        /// </summary>
        internal static float FmodChannelVolume()
        {
            FMOD.Channel Playing = new FMOD.Channel();
            // Volume starts at -1, outside the 0 to 1 range the asserts compare against.
            float Volume = -1;
            // The channel index is FmodSystem's private ChannelPlaying field, read by reflection.
            FmodSystem.Fmod.getChannel(App.Field<int>(typeof(FmodSystem), "ChannelPlaying"), ref Playing);
            Playing.getVolume(ref Volume);
            return Volume;
        }

        [Fact]
        public void TheVolumeSliderSetsTheVolumeAndItComesBackAtTheNextStart()
        {
            Ui.Run(() =>
            {
                Tracks(2);
                Press("buttonPlay");
                WaitPlaying(0);

                VolumeTrackBar Slider = App.Get<VolumeTrackBar>("trackVolume");
                // Dragging to 0.4 of the slider's width must give a volume of about 0.4, allowed
                // 0.35 to 0.45, on the channel as well.
                Drag(Slider, 0.4);
                Assert.InRange(FmodSystem.Volume, 0.35f, 0.45f);
                Assert.Equal(FmodSystem.Volume, FmodChannelVolume());

                // Held still, the slider moves the volume once, not at each tick of its timer.
                int Scrolls = 0;
                Slider.Scroll += (Sender, e) => Scrolls++;
                // The pointer stays at x = 45 for the whole hold, so its timer ticks several times
                // during the 300 ms pump yet Scroll must fire once.
                MouseEventArgs Held = new MouseEventArgs(MouseButtons.Left, 1, 45, Slider.Height / 2, 0);
                Cursor.Position = Slider.PointToScreen(new Point(45, Slider.Height / 2));
                App.Call(Slider, "OnMouseDown", Held);
                Ui.Pump(300);
                App.Call(Slider, "OnMouseUp", Held);
                Assert.Equal(1, Scrolls);
                // The third argument compares to three decimal places.
                Assert.Equal(0.6f, FmodSystem.Volume, 3);

                float Volume = FmodSystem.Volume;
                App.Restart();
                Assert.Equal(Volume, FmodSystem.Volume);
                // After a restart the slider's Position is the volume times 100, truncated: 0.6
                // gives 60.
                Assert.Equal((int)(Volume * 100), App.Get<VolumeTrackBar>("trackVolume").Position);
            });
        }

        [Fact]
        public void MediaKeysReachingTheHookDriveNextTrackVolumeAndMute()
        {
            Ui.Run(() =>
            {
                Tracks(2, 2);
                Press("buttonPlay");
                WaitPlaying(0);
                // The global hook is an IMessageFilter, so a message can be fed to
                // PreFilterMessage directly; true means the hook took the message and the window
                // does not get it.
                IMessageFilter Hook = App.Get<GlobalEventProvider>("GlobalEvents");
                Func<Keys, bool> KeyUp = Key =>
                {
                    // The key code goes in the message's wParam, and the message is addressed to
                    // the main window.
                    Message Released = Message.Create(App.Main.Handle, 0x0101, (IntPtr)(int)Key, IntPtr.Zero);
                    return Hook.PreFilterMessage(ref Released);
                };

                Assert.True(KeyUp(Keys.MediaNextTrack));
                WaitPlaying(1);

                Assert.True(KeyUp(Keys.VolumeDown));
                // One Volume Down press leaves the volume at 0.9 and the slider at 90.
                Assert.Equal(0.9f, FmodSystem.Volume, 3);
                Assert.Equal(90, App.Get<VolumeTrackBar>("trackVolume").Position);

                // Mute leaves FmodSystem.Volume as it was and puts the channel at 0; a second
                // press brings back 0.9.
                Assert.True(KeyUp(Keys.VolumeMute));
                Assert.True(FmodSystem.Mute);
                Assert.Equal(0f, FmodChannelVolume());
                // Only the effect of this press is checked, not its return value.
                KeyUp(Keys.VolumeMute);
                Assert.Equal(0.9f, FmodSystem.Volume, 3);

                // Other keys pass on to the window.
                Assert.False(KeyUp(Keys.A));
            });
        }

        /// <summary>
        /// A scrobbling server on this machine at the address in the test's App.config: it
        /// answers handshakes with Reply and records the requests.
        /// </summary>
        private class Server : IDisposable
        {
            /// <summary>
            /// Reply is the first line of each handshake answer; the test changes it to BADUSER to
            /// make the handshake fail.
            /// </summary>
            public string Reply = "UPTODATE";
            public readonly List<string> Requests = new List<string>();
            private readonly HttpListener Listener = new HttpListener();
            /// <summary>
            /// The configured address is both the listener's prefix and the base of the submit URL
            /// sent back in handshakes.
            /// </summary>
            private readonly string Address = ConfigurationManager.AppSettings["AudioscrobblerServer"];

            public Server()
            {
                Listener.Prefixes.Add(Address);
                Listener.Start();
                // A background thread does not keep the process alive; GetContext blocks until a
                // request and throws once Dispose closes the listener, and the empty catch ends
                // the loop there.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext Context = Listener.GetContext();
                            string Body = new StreamReader(Context.Request.InputStream).ReadToEnd();
                            // A POST is a submission and gets "OK"; any other request is a
                            // handshake and gets Reply, a challenge line, the submit URL and an
                            // interval.
                            string Answer = Context.Request.HttpMethod == "POST" ? "OK\n" : Reply + "\nchallenge\n" + Address + "submit\nINTERVAL 1\n";
                            // Each request is recorded as its query plus its body, so a handshake
                            // leaves its query string and a POST its form fields.
                            lock (Requests) { Requests.Add(Context.Request.Url.Query + Body); }
                            byte[] Bytes = Encoding.UTF8.GetBytes(Answer);
                            Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
                            Context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                Listener.Close();
            }
        }

        /// <summary>
        /// Settings > Last FM filled in and closed, on a fresh start with one track.
        /// </summary>
        private static void EnableLastFm()
        {
            // Each call starts fresh with one 2 s track, so the second call in a test resets the
            // playlist as well.
            Tracks(2);
            App.Click("lastFMToolStripMenuItem");
            // Single throws unless exactly one Last.fm window is open.
            Form Window = Application.OpenForms.OfType<frmLastfm>().Single();
            App.Field<CheckBox>(Window, "checkEnabled").Checked = true;
            App.Field<TextBox>(Window, "textUser").Text = "user";
            App.Field<TextBox>(Window, "textPassword").Text = "secret";
            Window.Close();
        }

        [Fact]
        public void WithLastFmEnabledALoadedTrackIsSubmittedToTheServer()
        {
            Ui.Run(() =>
            {
                // The hash of the password is pinned as a constant here, and the submission check
                // below builds on that same constant.
                Assert.Equal("5eb65d433a752f20d1da4eb86c784c8a", Audioscrobbler.GetPasswordMD5("secret"));

                // The using block closes the listener when the test ends, which also stops the
                // server thread.
                using (Server Scrobbler = new Server())
                {
                    // Nothing is sent while Last.fm is disabled.
                    Tracks(2);
                    Press("buttonPlay");
                    WaitPlaying(0);
                    Assert.Empty(Scrobbler.Requests);

                    EnableLastFm();
                    Press("buttonPlay");
                    Ui.WaitFor(() => App.Status == "Submitted track to lastfm|");
                    // The first request is the handshake, carrying the user name entered in the
                    // settings.
                    Assert.StartsWith("?hs=true&p=1.1&c=CLIENT_ID&v=0.1&u=user", Scrobbler.Requests[0]);
                    // The session value s is the hash of the password's hash followed by the
                    // server's challenge line; the fields after it are the first track's tags,
                    // spaces sent as %20, and l its length of 2.
                    Assert.StartsWith("u=user&s=" + Audioscrobbler.GetPasswordMD5("5efc1263rly5o4j19cnk6901h3m0pr80nkaqhheft") +
                        "&a[0]=Artist&t[0]=Title%200&b[0]=Album%200&m[0]=1&l[0]=2&i[0]=", Scrobbler.Requests[1]);

                    // A refused handshake ends in the failure message.
                    Scrobbler.Reply = "BADUSER";
                    EnableLastFm();
                    Press("buttonPlay");
                    Ui.WaitFor(() => App.Status == "Failed to track to lastfm|");
                }
            });
        }
    }
}
