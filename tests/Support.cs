/*
 * Gives the tests one long-lived background STA thread that runs queued bodies one at a time, and
 * helpers that pump its messages while waiting. Ui's static constructor runs on first use, so the
 * temporary home and the environment variables pointing into it exist before any body runs or
 * Media.Folder builds a path. Media writes small WAV and MP3 tracks under that home and tags them
 * with TagLib. The assembly attribute turns off xUnit's parallel runs, so only one test waits on
 * the queue at a time.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace aPlayer2.Tests
{
    /// <summary>
    /// Runs test bodies on one long-lived UI thread, as the program runs on its one UI thread, and
    /// points the user data and settings folders at a temporary home first.
    /// </summary>
    static class Ui
    {
        public static readonly string Home;
        /// <summary>
        /// Unbounded queue: Run adds one item and blocks until the UI thread has finished it.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each test process
            // gets a fresh home.
            Home = Path.Combine(Path.GetTempPath(), "aPlayer2-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            // Set before the UI thread starts, so any path derived from these variables points
            // under Home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("Temp", Directory.CreateDirectory(Path.Combine(Home, "temp")).FullName);

            Thread UiThread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty and never ends, because
                // nothing marks Work complete.
                foreach (Action Body in Work.GetConsumingEnumerable())
                {
                    Body();
                }
            });
            // Windows Forms controls need a single-threaded apartment.
            UiThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive once the tests end.
            UiThread.IsBackground = true;
            UiThread.Start();
        }

        public static void Run(Action Body)
        {
            Exception Failure = null;
            ManualResetEventSlim Done = new ManualResetEventSlim();

            Work.Add(() =>
            {
                try { Body(); }
                catch (Exception e) { Failure = e; }
                finally { Done.Set(); }
            });
            // Done is set in a finally block, so this returns whether the body succeeded or threw.
            Done.Wait();

            if (Failure != null)
            {
                // The same message on the outer exception, with the original and its stack kept as
                // the inner one.
                throw new Exception(Failure.Message, Failure);
            }
        }

        /// <summary>
        /// Pumps the UI thread's messages until the condition holds, as the running program would.
        /// </summary>
        public static void WaitFor(Func<bool> Condition, int Milliseconds = 15000)
        {
            DateTime End = DateTime.Now.AddMilliseconds(Milliseconds);

            // The condition is checked before any pumping, so one already true returns at once.
            while (!Condition())
            {
                if (DateTime.Now > End)
                {
                    throw new TimeoutException("Condition not met in " + Milliseconds + " ms");
                }
                // DoEvents handles pending messages such as timers and posted callbacks; the sleep
                // spaces the checks about 10 ms apart.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void Pump(int Milliseconds)
        {
            DateTime End = DateTime.Now.AddMilliseconds(Milliseconds);
            // The limit is 1000 ms past the wait itself, so overshooting the deadline never
            // throws; Pump(100) waits about 100 ms against a limit of 1100.
            WaitFor(() => DateTime.Now > End, Milliseconds + 1000);
        }
    }

    /// <summary>
    /// Media files the tests make: WAV tracks with a sine wave, and silent MP3 tracks, tagged.
    /// </summary>
    static class Media
    {
        public static string Folder(string Name)
        {
            string Path = System.IO.Path.Combine(Ui.Home, "media", Name);
            Directory.CreateDirectory(Path);
            return Path;
        }

        public static string Wav(string Folder, string Name, double Seconds, string Artist = null, string Album = null, string Title = null)
        {
            string Path = System.IO.Path.Combine(Folder, Name);
            // Mono 16-bit PCM at 8000 Hz: 2 seconds gives 16000 samples, or 32000 data bytes.
            int Rate = 8000;
            int Samples = (int)(Seconds * Rate);

            using (BinaryWriter W = new BinaryWriter(File.Create(Path)))
            {
                W.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF size is the 36 header bytes after this field plus the data; for 2 seconds
                // 36 + 32000 = 32036.
                W.Write(36 + Samples * 2);
                W.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                W.Write(16);
                W.Write((short)1);
                W.Write((short)1);
                W.Write(Rate);
                // Byte rate and block align both follow from one channel of 2-byte samples.
                W.Write(Rate * 2);
                W.Write((short)2);
                W.Write((short)16);
                W.Write(Encoding.ASCII.GetBytes("data"));
                W.Write(Samples * 2);
                for (int i = 0; i < Samples; i++)
                {
                    // A 440 Hz tone at amplitude 12000, inside the 16-bit range.
                    W.Write((short)(Math.Sin(2 * Math.PI * 440 * i / Rate) * 12000));
                }
            }

            // Untagged tracks get no tag at all; Album and Title may still be null when Artist is
            // given.
            if (Artist != null)
            {
                Tag(Path, Artist, Album, Title, 0, null);
            }

            return Path;
        }

        /// <summary>
        /// A silent MP3 (MPEG-1 Layer III frames, 128 kbps, 44.1 kHz) with an ID3v2 tag.
        /// </summary>
        public static string Mp3(string Folder, string Name, double Seconds, string Artist, string Album, string Title, uint Track = 0, string Genre = null)
        {
            string Path = System.IO.Path.Combine(Folder, Name);
            // The frame length follows from the stated rate: 144 × 128000 / 44100 is about 417.96,
            // kept as 417 bytes.
            byte[] Frame = new byte[417];

            Frame[0] = 0xFF;
            Frame[1] = 0xFB;
            Frame[2] = 0x90;
            using (FileStream F = File.Create(Path))
            {
                // Each frame holds 1152 samples, so 2 seconds gives 88200 / 1152, truncated to 76
                // frames.
                for (int i = 0; i < (int)(Seconds * 44100 / 1152); i++)
                {
                    F.Write(Frame, 0, Frame.Length);
                }
            }

            Tag(Path, Artist, Album, Title, Track, Genre);
            return Path;
        }

        private static void Tag(string Path, string Artist, string Album, string Title, uint Track, string Genre)
        {
            using (TagLib.File Tagged = TagLib.File.Create(Path))
            {
                Tagged.Tag.Performers = new[] { Artist };
                Tagged.Tag.Album = Album;
                Tagged.Tag.Title = Title;
                Tagged.Tag.Track = Track;
                // A null genre writes an empty list rather than a null entry.
                Tagged.Tag.Genres = Genre == null ? new string[0] : new[] { Genre };
                Tagged.Save();
            }
        }
    }
}
