/*
 * Drives the separate player window, opened from the main window's menu, and checks that its
 * buttons, time label and file drops act on the same playlist and FMOD playback as the main
 * window. Open, Press and Time reach the window's private controls and tick handlers by reflection
 * instead of waiting for timers. Tracks come from PlaybackTests.Tracks, so WaitPlaying can
 * recognise them by index.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace aPlayer2.Tests
{
    public class PlayerWindowTests
    {
        private static frmPlayer Open()
        {
            // The menu item both shows the window and is checked, and the window is the static
            // instance frmMain holds.
            App.Click("playerWindowToolStripMenuItem");
            Assert.True(frmMain.PlayerWindow.Visible);
            Assert.True(App.Get<ToolStripMenuItem>("playerWindowToolStripMenuItem").Checked);
            return frmMain.PlayerWindow;
        }

        private static void Press(string Button)
        {
            App.Field<Button>(frmMain.PlayerWindow, Button).PerformClick();
        }

        /// <summary>
        /// The time the window shows once the main window's and its own timers have ticked.
        /// </summary>
        private static string Time
        {
            get
            {
                // Calling both tick handlers directly gives a label that does not depend on when
                // either timer last ran.
                App.Call("TrackTimer_Tick", App.Main, EventArgs.Empty);
                App.Call(frmMain.PlayerWindow, "timerUpdate_Tick", App.Main, EventArgs.Empty);
                return App.Field<Label>(frmMain.PlayerWindow, "labelTime").Text;
            }
        }

        [Fact]
        public void ThePlayerWindowPlaysSkipsStopsShowsTheTimeAndHidesTheMainWindow()
        {
            Ui.Run(() =>
            {
                PlaybackTests.Tracks(4, 2);
                Open();

                Press("buttonPlay");
                PlaybackTests.WaitPlaying(0);
                // Waiting past 1000 ms means the paused time reads 00:01; the pause goes through
                // the main window's button, which the player window must reflect.
                Ui.WaitFor(() => frmMain.CurrentTrackPosition > 1000);
                App.Get<CommandButton>("buttonPlay").PerformClick();
                Assert.True(FmodSystem.Pause);
                Assert.Equal("00:01", Time);
                Assert.Equal("Artist × Album 0 × Title 0", App.Field<Label>(frmMain.PlayerWindow, "labelTrack").Text);

                // A click on the time shows the time remaining, another the time elapsed.
                Label TimeLabel = App.Field<Label>(frmMain.PlayerWindow, "labelTime");
                App.Call(TimeLabel, "OnClick", EventArgs.Empty);
                // A 4 s track paused just over 1 s in has just under 3 s left, shown as 00:02.
                Assert.Equal("00:02", Time);
                App.Call(TimeLabel, "OnClick", EventArgs.Empty);
                Assert.Equal("00:01", Time);

                Press("buttonNext");
                PlaybackTests.WaitPlaying(1);
                Press("buttonPrevious");
                PlaybackTests.WaitPlaying(0);
                Press("buttonStop");
                Assert.False(FmodSystem.IsPlaying);
                // After Stop the time goes back to 00:00.
                Assert.Equal("00:00", Time);

                // Open hides and shows the main window; closing the main window only hides it.
                Press("buttonOpen");
                Assert.False(App.Main.Visible);
                Press("buttonOpen");
                Assert.True(App.Main.Visible);
                // Close on the main window only hides it; IsDisposed stays false, so the player
                // window's Open can show it again.
                App.Main.Close();
                Assert.False(App.Main.Visible);
                Assert.False(App.Main.IsDisposed);
                Press("buttonOpen");
                Assert.True(App.Main.Visible);
            });
        }

        [Fact]
        public void FilesDroppedOnThePlayerWindowReplaceThePlaylistAndPlay()
        {
            Ui.Run(() =>
            {
                PlayList Playlist = PlaybackTests.Tracks(2);
                Open();
                string Folder = Media.Folder("dropped");
                string[] Dropped = { Media.Wav(Folder, "a.wav", 2, "Artist", "Album 0", "Dropped A"), Media.Wav(Folder, "b.wav", 2, "Artist", "Album 0", "Dropped B") };

                DataObject Data = new DataObject(DataFormats.FileDrop, Dropped);
                DragEventArgs Drop = new DragEventArgs(Data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy);
                // DragEnter must set the effect to Copy for the drop to be accepted; DragDrop then
                // puts the files in the playlist in their order and plays the first.
                App.Call(frmMain.PlayerWindow, "frmPlayer_DragEnter", frmMain.PlayerWindow, Drop);
                Assert.Equal(DragDropEffects.Copy, Drop.Effect);
                App.Call(frmMain.PlayerWindow, "frmPlayer_DragDrop", frmMain.PlayerWindow, Drop);

                Assert.Equal(Dropped, Playlist.Items.Cast<PlayList.PlayListItem>().Select(Item => Item.FileName));
                Ui.WaitFor(() => FmodSystem.IsPlaying && frmMain.CurrentTrackText == "Artist × Album 0 × Dropped A");
            });
        }
    }
}
