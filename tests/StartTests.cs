/*
 * Checks what the main window shows at a first start, how the side panel's page buttons collapse,
 * expand and switch pages, and that playlists, window bounds, panels and the splitter come back
 * after a restart. Each test hands its body to Ui.Run, so all controls are made and checked on the
 * one shared UI thread, and each begins with App.Fresh. The restart test builds its state in the
 * first run, calls App.Restart, and then reads everything back from the new window.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace aPlayer2.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheDefaultPlaylistAndTheCollectionsFirstRunButton()
        {
            // Ui.Run queues the body on the STA thread and waits for it, then rethrows here any
            // assertion that failed there.
            Ui.Run(() =>
            {
                App.Fresh();

                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                // Assert.Equal compares the sequences element by element, so exactly one tab,
                // titled "Default", must exist.
                Assert.Equal(new[] { "Default" }, Tabs.TabPages.Cast<TabPage>().Select(Page => Page.Text));
                Assert.True(frmMain.FilesCollection.Controls["buttonFirstRun"].Visible);
                Assert.False(App.Get<SplitContainer>("splitContainerMain").IsSplitterFixed);
            });
        }

        [Fact]
        public void TheSidePanelsPageButtonsCollapseExpandAndSwitchAndHidingAPageLeavesItOpen()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // After this click the panel has a "File Browser" page, which the lookup on the
                // next lines relies on.
                App.Click("fileBrowserToolStripMenuItem");
                CollapsableTab Panel = App.Get<CollapsableTab>("collapsableTabMain");
                CollapsableTab.CollapsableTabPage Collection = Panel.GetPage("Collection"), Browser = Panel.GetPage("File Browser");
                SplitContainer Splitter = App.Get<SplitContainer>("splitContainerMain");
                // The width before any collapse, to compare against after the panel expands again.
                int Width = Splitter.SplitterDistance;
                // Whatever the first click does, the pair of clicks must leave the panel
                // collapsed, which the next steps start from.
                Collection.Button.PerformClick();
                Collection.Button.PerformClick();
                Assert.True(Panel.Collapsed);

                // Another page's button expands the panel on that page.
                Browser.Button.PerformClick();
                // Expanding through another page returns the splitter to the width recorded before
                // collapsing.
                Assert.Equal(Width, Splitter.SplitterDistance);
                Assert.Same(Browser, Panel.CurrentPage());
                Assert.True(Browser.Visible && Browser.Button.Checked);
                Assert.False(Collection.Visible || Collection.Button.Checked);

                // Hiding a page while the first page is shown leaves that page open.
                Collection.Button.PerformClick();
                // A second click on the same menu item takes the File Browser page away again.
                App.Click("fileBrowserToolStripMenuItem");
                Assert.False(Panel.Collapsed);
                Assert.Equal(Width, Splitter.SplitterDistance);
                Assert.True(Collection.Visible && Collection.Button.Checked);
            });
        }

        [Fact]
        public void ClosingAndStartingAgainBringsBackPlaylistsWindowPanelsAndSplitter()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // No settings file yet, as at a first start: what is saved then must read back.
                foreach (string File in System.IO.Directory.GetFiles(Ui.Home, "user.config", System.IO.SearchOption.AllDirectories))
                {
                    System.IO.File.Delete(File);
                }
                // Reload drops the values Settings.Default had already read, so with the file gone
                // the next save starts from nothing.
                Properties.Settings.Default.Reload();
                string Folder = Media.Folder("Restart");
                // Four 2-second tracks; only c.wav and d.wav carry tags, and only c.wav's artist
                // matches the filter set below.
                string[] Files = { Media.Wav(Folder, "a.wav", 2), Media.Wav(Folder, "b.wav", 2), Media.Wav(Folder, "c.wav", 2, "Nina", "Pastel", "Cee"), Media.Wav(Folder, "d.wav", 2, "Miles", "Blue", "Dee") };
                App.Playlist.AddFromPath(Files[0]);
                App.Playlist.AddFromPath(Files[1]);
                // The new tab, "Playlist 1", becomes the one that receives c.wav and d.wav.
                App.Click("newToolStripMenuItem");
                App.Playlist.AddFromPath(Files[2]);
                App.Playlist.AddFromPath(Files[3]);
                // A filter left in the box at Exit.
                App.Get<TextBox>("textSearch").Text = "nina";
                // Waits with messages pumped until the filter leaves only c.wav in view.
                Ui.WaitFor(() => App.Playlist.Items.Count == 1);
                App.Click("showPanelToolStripMenuItem");
                App.Click("fileBrowserToolStripMenuItem");
                // The pump lets the window settle at its new bounds before the splitter is given
                // its distance.
                App.Main.SetBounds(150, 70, 700, 520);
                Ui.Pump(100);
                App.Get<SplitContainer>("splitContainerMain").SplitterDistance = 180;
                // The side panel collapsed at Exit: its width to expand back to is kept.
                CollapsableTab Panel = App.Get<CollapsableTab>("collapsableTabMain");
                Panel.CurrentPage().Button.PerformClick();
                Assert.True(Panel.Collapsed);

                App.Restart();

                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Assert.Equal(new[] { "Default", "Playlist 1" }, Tabs.TabPages.Cast<TabPage>().Select(Page => Page.Text));
                // Both playlists must come back with all their files in order, d.wav included
                // although the filter hid it at Exit.
                Assert.Equal(new[] { Files[0], Files[1] }, frmMain.Playlists[Tabs.TabPages[0]].Items.Cast<PlayList.PlayListItem>().Select(Item => Item.FileName));
                Assert.Equal(new[] { Files[2], Files[3] }, frmMain.Playlists[Tabs.TabPages[1]].Items.Cast<PlayList.PlayListItem>().Select(Item => Item.FileName));
                Assert.Equal(new System.Drawing.Rectangle(150, 70, 700, 520), App.Main.Bounds);
                Assert.True(App.Get<SplitContainer>("splitContainerPlaylist").Panel2Collapsed);
                Assert.False(App.Get<ToolStripMenuItem>("showPanelToolStripMenuItem").Checked);
                Assert.Equal(180, App.Get<SplitContainer>("splitContainerMain").SplitterDistance);
                // A non-null file browser shows the File Browser page was restored with the panel.
                Assert.NotNull(frmMain.FilesBrowser);
                Assert.Equal(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlDark), App.Get<Control>("fmodVisualization").ForeColor);
            });
        }
    }
}
