/*
 * Checks playlist handling in the main window: playlist tabs, adding from the command line, drops
 * and the file browser, removing, cropping, filtering, grouping, random, shuffle and follow-cursor
 * order, and the colour reset of the visualization. Album writes three tagged five-second WAV
 * files into a folder, Filled adds paths to the current playlist, and Items and Tabs read back
 * what the list and tab control hold. Each test starts with App.Fresh and then works on
 * App.Playlist, which follows the selected tab. Order and selection are often checked through
 * NextTrack and LastTrack, without waiting for playback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace aPlayer2.Tests
{
    public class PlaylistTests
    {
        /// <summary>
        /// Three tagged WAV tracks, five seconds each, in a folder of the given name.
        /// </summary>
        private static string[] Album(string Name, string Artist = "Alpha", string AlbumTitle = "First")
        {
            string Folder = Media.Folder(Name);
            // Files are named by position and title, e.g. "2 Noon.wav", so a folder lists them in
            // album order.
            return new[] { "Sunrise", "Noon", "Dusk" }.Select((Title, i) =>
                Media.Wav(Folder, (i + 1) + " " + Title + ".wav", 5, Artist, AlbumTitle, Title)).ToArray();
        }

        private static PlayList Filled(params string[] Files)
        {
            foreach (string File in Files)
            {
                App.Playlist.AddFromPath(File);
            }
            return App.Playlist;
        }

        private static PlayList.PlayListItem[] Items(PlayList List)
        {
            return List.Items.Cast<PlayList.PlayListItem>().ToArray();
        }

        private static string[] Tabs()
        {
            return App.Get<TabControl>("tabPlaylists").TabPages.Cast<TabPage>().Select(Page => Page.Text).ToArray();
        }

        [Fact]
        public void FilesOnTheCommandLineAreAddedToThePlaylistAndTheFirstPlays()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string[] Files = Album("Command Line");

                // Only the first two files are passed, and the first of them must start playing.
                App.Main.OpenFiles(Files.Take(2).ToArray());

                Assert.Equal(new[] { "Sunrise", "Noon" }, App.Titles(App.Playlist));
                Ui.WaitFor(() => App.Status.Contains("Playing: Alpha × First × Sunrise"));
                Assert.Same(App.Playlist.Items[0], App.Playlist.CurrentTrack);
            });
        }

        [Fact]
        public void PlaylistsAreMadeRemovedClearedCroppedAndTrimmed()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                App.Click("newToolStripMenuItem");
                // A double click on the tab strip also makes a playlist, so the menu and the
                // double click give Playlist 1 and Playlist 2, the newest selected.
                App.Call("tabPlaylists_DoubleClick", App.Get<TabControl>("tabPlaylists"), EventArgs.Empty);
                Assert.Equal(new[] { "Default", "Playlist 1", "Playlist 2" }, Tabs());
                Assert.Equal("Playlist 2", App.Get<TabControl>("tabPlaylists").SelectedTab.Text);

                // Remove drops the selected tab, here Playlist 2.
                App.Click("removeToolStripMenuItem");
                Assert.Equal(new[] { "Default", "Playlist 1" }, Tabs());

                // Crop keeps the selection, also when the tracks to drop lie next to each other.
                PlayList List = Filled(Album("Alpha").Concat(Album("Beta", "Beta", "Second")).ToArray());
                List.Items[1].Selected = true;
                App.Click("toolStripMenuItemCrop");
                Assert.Equal(new[] { "Noon" }, App.Titles(List));

                // Three more tracks join the Noon left by the crop, giving Noon, Sunrise, Noon,
                // Dusk; removing rows 0 to 2 leaves only Dusk.
                Filled(Album("Alpha"));
                foreach (int i in new[] { 0, 1, 2 })
                {
                    List.Items[i].Selected = true;
                }
                App.Click("toolStripMenuItemRemove");
                Assert.Equal(new[] { "Dusk" }, App.Titles(List));

                App.Click("clearToolStripMenuItem1");
                Assert.Empty(List.Items);

                // Cleared while the track just played is being queued, the list stays empty and
                // the track plays, its queueing run to the end.
                bool Queued = false;
                // The flag shows that queueing finished even though the list was cleared during
                // it.
                FmodSystem.QueuedTrack += () => Queued = true;
                Filled(Album("Alpha"));
                App.Call("PlayTrack", List.Items[0]);
                // Clear comes straight after PlayTrack, while the track is still being queued.
                App.Click("clearToolStripMenuItem1");
                Ui.WaitFor(() => Queued && App.Status.Contains("Playing: Alpha × First × Sunrise"));
                Assert.Empty(List.Items);
            });
        }

        [Fact]
        public void AFolderDroppedBesideTheTabsMakesAPlaylistNamedAfterItAndATabOrTheListTakesWhatIsDroppedOnItAlsoAfterAReorder()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string[] Files = Album("Mix", "Gamma", "Mixtape");
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Func<string, Point, DragEventArgs> Drop = (Path, Client) =>
                {
                    Point Screen = Tabs.PointToScreen(Client);
                    return new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Path }), 0, Screen.X, Screen.Y, DragDropEffects.Copy, DragDropEffects.None);
                };

                // A drop low in the tab control, away from the headers, makes a playlist named
                // after the folder and selects it; its tracks may arrive later, hence the wait for
                // three.
                App.Call("tabPlaylists_DragDrop", Tabs, Drop(Media.Folder("Mix"), new Point(Tabs.Width / 2, Tabs.Height - 10)));
                Assert.Equal(new[] { "Default", "Mix" }, PlaylistTests.Tabs());
                Assert.Equal("Mix", Tabs.SelectedTab.Text);
                Ui.WaitFor(() => App.Playlist.Items.Count == 3);
                Assert.Equal(new[] { "Sunrise", "Noon", "Dusk" }, App.Titles(App.Playlist));

                // At the centre of the Default tab's header, DragOver and then DragDrop select
                // that tab and add the file to its playlist.
                Rectangle Header = Tabs.GetTabRect(0);
                Point Center = new Point(Header.X + Header.Width / 2, Header.Y + Header.Height / 2);
                App.Call("tabPlaylists_DragOver", Tabs, Drop(Files[1], Center));
                App.Call("tabPlaylists_DragDrop", Tabs, Drop(Files[1], Center));
                Assert.Equal("Default", Tabs.SelectedTab.Text);
                Assert.Equal(new[] { "Noon" }, App.Titles(App.Playlist));

                // Files from the desktop dropped on the track list itself.
                PlayList List = App.Playlist;
                // The same point, but this time the list's own handlers take the drop, adding Dusk
                // after Noon.
                DragEventArgs OnList = Drop(Files[2], Center);
                App.Call(List, "listPlaylist_DragEnter", List, OnList);
                Assert.Equal(DragDropEffects.Copy, OnList.Effect);
                App.Call(List, "listPlaylist_DragDrop", List, OnList);
                Assert.Equal(new[] { "Noon", "Dusk" }, App.Titles(List));

                // A row dragged up and dropped inside the list, the pointer over the first row;
                // then a file dragged from the File Browser onto the list is added.
                Func<int, Point> OnRow = Row => List.PointToScreen(new Point(List.Items[Row].Bounds.X + 50, List.Items[Row].Bounds.Y + 5));
                Cursor.Position = Point.Empty;
                Cursor.Position = OnRow(0);
                List.Items[1].Selected = true;
                // Answering QueryContinueDrag with Drop makes the drag started by ItemDrag end at
                // once, at the cursor over row 0, so Dusk moves above Noon.
                List.QueryContinueDrag += (Sender, e) => e.Action = DragAction.Drop;
                App.Call(List, "listPlaylist_ItemDrag", List, new ItemDragEventArgs(MouseButtons.Left, List.Items[1]));
                Assert.Equal(new[] { "Dusk", "Noon" }, App.Titles(List));

                // BrowserPath is set before the browser opens so that it lists the Mix folder.
                Properties.Settings.Default.BrowserPath = Media.Folder("Mix");
                App.Click("fileBrowserToolStripMenuItem");
                frmMain.FilesBrowser.Items.Cast<ListViewItem>().Single(Item => Item.Text == "1 Sunrise.wav").Selected = true;
                // The data object carries only the format name FileBrowser; the file to add is the
                // one selected in the browser, and it ends up last in the list.
                DragEventArgs FromBrowser = new DragEventArgs(new DataObject("FileBrowser"), 0, OnRow(1).X, OnRow(1).Y, DragDropEffects.Copy, DragDropEffects.None);
                App.Call(List, "listPlaylist_DragEnter", List, FromBrowser);
                App.Call(List, "listPlaylist_DragOver", List, FromBrowser);
                Assert.Equal(DragDropEffects.Copy, FromBrowser.Effect);
                App.Call(List, "listPlaylist_DragDrop", List, FromBrowser);
                Assert.Equal(new[] { "Dusk", "Noon", "Sunrise" }, App.Titles(List));
            });
        }

        [Fact]
        public void TheFilterBoxNarrowsThePlaylistAndEmptyingItBringsAllBack()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                PlayList List = Filled(Album("Alpha"));
                TextBox Box = App.Get<TextBox>("textSearch");
                // The Enter handler runs first, as focusing the box would.
                App.Call("textSearch_Enter", Box, EventArgs.Empty);

                Box.Text = "noo";
                // Each filter is waited for because the list is refilled after the text changes
                // rather than at once.
                Ui.WaitFor(() => App.Titles(List).SequenceEqual(new[] { "Noon" }));
                Box.Text = "xyz";
                Ui.WaitFor(() => List.Items.Count == 0);
                Box.Text = "dusk";
                Ui.WaitFor(() => App.Titles(List).SequenceEqual(new[] { "Dusk" }));
                Box.Text = string.Empty;
                Ui.WaitFor(() => List.Items.Count == 3);
                Assert.Equal(new[] { "Sunrise", "Noon", "Dusk" }, App.Titles(List));
            });
        }

        [Fact]
        public void RandomFollowCursorAndShowGroupsFromThePlaylistMenu()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Folder = Media.Folder("Collection");
                string[] Files =
                {
                    Media.Mp3(Folder, "1.mp3", 5, "Alpha", "First", "Sunrise"),
                    Media.Mp3(Folder, "2.mp3", 5, "Gamma", "Mixtape", "Blue"),
                    Media.Mp3(Folder, "3.mp3", 5, "Delta", "Mixtape", "Green"),
                };
                // The collection scan fills the database; the wait makes sure all three files are
                // there before they go into the playlist.
                frmMain.FilesCollection.AddFromPath(Folder);
                Ui.WaitFor(() => Database.Files.Count == 3);
                PlayList List = Filled(Files);

                App.Click("showGroupsToolStripMenuItem");
                // Blue and Green share the album Mixtape with different artists, so their group is
                // headed Various Artists; Sunrise is alone under Alpha - First.
                Assert.Equal(new[] { "Alpha - First", "Various Artists - Mixtape" }, List.Groups.Cast<ListViewGroup>().Select(Group => Group.Header));
                Assert.Equal("Various Artists - Mixtape", List.Items[2].Group.Header);

                App.Click("randomToolStripMenuItem");
                List<PlayList.PlayListItem> Played = new List<PlayList.PlayListItem>();
                // Three Next presses in random mode; sorting both sides by index shows each of the
                // three tracks was played once.
                for (int i = 0; i < 3; i++)
                {
                    App.Call("buttonNext_Click", App.Main, EventArgs.Empty);
                    Played.Add(List.CurrentTrack);
                    // The shown track text must end with the current item's Details[3] before the
                    // next press.
                    Ui.WaitFor(() => frmMain.CurrentTrackText.EndsWith(List.CurrentTrack.Details[3]));
                }
                Assert.Equal(Items(List).OrderBy(Item => Item.Index), Played.OrderBy(Item => Item.Index));

                // The second click turns random off again before follow-cursor is tried.
                App.Click("randomToolStripMenuItem");
                App.Click("followCursorToolStripMenuItem");
                List.SelectedItems.Clear();
                List.Items[0].Selected = true;
                App.Call("buttonNext_Click", App.Main, EventArgs.Empty);
                // With follow-cursor, Next goes on from the selected row 0 to row 1 and moves the
                // selection there.
                Assert.Same(List.Items[1], List.CurrentTrack);
                Assert.Equal(new[] { 1 }, List.SelectedIndices.Cast<int>());
                Ui.WaitFor(() => frmMain.CurrentTrackText.EndsWith("Blue"));
            });
        }

        [Fact]
        public void RightClickInTheColorsWindowResetsTheVisualizationColours()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Control Visualization = App.Get<Control>("fmodVisualization");
                Properties.Settings.Default.ForeColor = Color.Red;
                Properties.Settings.Default.BackColor = Color.Navy;
                // The colour-changed handler copies the settings onto the visualization, checked
                // by its now red foreground.
                App.Call("ColorWindow_ColorChanged");
                Assert.Equal(Color.Red, Visualization.ForeColor);

                App.Click("colorsToolStripMenuItem");
                frmColorSelect Window = Application.OpenForms.OfType<frmColorSelect>().Single();
                Control Box = Window.Controls["ColorBox"];
                MouseEventArgs RightClick = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);
                // A right click on the colour box resets the colour chosen in comboColor; index 0
                // and then index 1 are reset, after which both visualization colours are the
                // system defaults.
                App.Call(Window, "ColorBox_MouseUp", Box, RightClick);
                ((ComboBox)Window.Controls["comboColor"]).SelectedIndex = 1;
                App.Call(Window, "ColorBox_MouseUp", Box, RightClick);
                Window.Close();

                Assert.Equal(Color.FromKnownColor(KnownColor.ControlDark), Visualization.ForeColor);
                Assert.Equal(Color.FromKnownColor(KnownColor.Control), Visualization.BackColor);
            });
        }

        [Fact]
        public void NextAndPreviousWrapAroundAndShuffleGoesThroughEveryTrackOnce()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                PlayList List = Filled(Album("Alpha"));
                PlayList.PlayListItem[] Tracks = Items(List);

                // From the last track Next wraps to the first, and LastTrack, the previous one, is
                // the second.
                List.CurrentTrack = Tracks[2];
                Assert.Same(Tracks[0], List.NextTrack());
                Assert.Same(Tracks[1], List.LastTrack());
                // From the first track, Previous wraps to the last.
                List.CurrentTrack = Tracks[0];
                Assert.Same(Tracks[1], List.NextTrack());
                Assert.Same(Tracks[2], List.LastTrack());

                // A track added while shuffled joins the order, which goes round once through
                // every track; a track removed leaves the others in their order.
                List.Shuffle = true;
                // One Beta track added while shuffled makes four; four Next steps visit each once,
                // and a fifth would start the round again at Order[0].
                Filled(Album("Beta", "Beta", "Second")[0]);
                List<PlayList.PlayListItem> Order = new List<PlayList.PlayListItem>();
                for (int i = 0; i < 4; i++)
                {
                    Order.Add(List.CurrentTrack = List.NextTrack());
                }
                Assert.Equal(4, Order.Distinct().Count());
                Assert.Same(Order[0], List.NextTrack());
                // CurrentTrack is Order[3] after the loop, so the previous one is Order[2].
                Assert.Same(Order[2], List.LastTrack());

                Order[1].Selected = true;
                // Removing Order[1] leaves Order[0], [2] and [3] in sequence, so from Order[0]
                // Next is [2] and Previous wraps to [3].
                App.Click("toolStripMenuItemRemove");
                List.CurrentTrack = Order[0];
                Assert.Same(Order[2], List.NextTrack());
                Assert.Same(Order[3], List.LastTrack());
            });
        }

        [Fact]
        public void FollowCursorPlaysOnFromTheSelectionAndMovesItWithTheTrack()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                App.Click("followCursorToolStripMenuItem");
                Assert.True(App.Playlist.FollowCursor);

                PlayList List = Filled(Album("Alpha"));
                PlayList.PlayListItem[] Tracks = Items(List);
                List.CurrentTrack = Tracks[2];
                List.SelectedItems.Clear();
                Tracks[0].Selected = true;
                // Previous goes from the selected row 0 and wraps to the last, not from the
                // current track.
                Assert.Same(Tracks[2], List.LastTrack());

                // Next goes from the selection, row 0, to row 1 rather than from current track 2,
                // and the selection follows to row 1.
                List.CurrentTrack = List.NextTrack();
                Assert.Same(Tracks[1], List.CurrentTrack);
                Assert.Equal(new[] { 1 }, List.SelectedIndices.Cast<int>());
                Assert.Same(Tracks[2], List.NextTrack());
            });
        }

        [Fact]
        public void TheFilterMatchesWildcardsAnywhereInTheTrackDetails()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                PlayList List = Filled(Album("Alpha"));
                Func<string, string[]> Filter = Text =>
                {
                    // Setting Filter directly narrows the list without going through the search
                    // box.
                    List.Filter = Text;
                    return App.Titles(List);
                };

                Assert.Equal(new[] { "Noon" }, Filter("noon"));
                // A star lets the match run on before or after: "*sun" and "rise*" both find only
                // Sunrise.
                Assert.Equal(new[] { "Sunrise" }, Filter("*sun"));
                Assert.Equal(new[] { "Sunrise" }, Filter("rise*"));
                // "s*n" also matches Noon, through the s of First and the n of Noon, while Dusk
                // has no n after an s.
                Assert.Equal(new[] { "Sunrise", "Noon" }, Filter("s*n"));
                Assert.Equal(new[] { "Dusk" }, Filter("ALPHA**dusk"));
                // "firstnoon" matching Noon shows the album and title are matched as one run of
                // text, with case ignored.
                Assert.Equal(new[] { "Noon" }, Filter("firstnoon"));
                Assert.Empty(Filter("zzz"));
                Assert.Equal(new[] { "Sunrise", "Noon", "Dusk" }, Filter(string.Empty));
                // Repeated after the empty filter, the same narrowing must work again on the full
                // list.
                Assert.Equal(new[] { "Dusk" }, Filter("ALPHA**dusk"));
            });
        }
    }
}
