/*
 * Drives the running main window through App and Ui against a small library of MP3 files written
 * to disk by Media, and checks the collection tree, the Database.Files cache, the playlists and
 * the side panels. Each test starts from App.Fresh, builds or scans its own library, then acts as
 * a user would: clicking menu items, pressing buttons, or calling handlers by name. Where the
 * program works in the background, the tests poll with Ui.WaitFor instead of asserting at once.
 * The helpers read the tree through frmMain.FilesCollection on every use, so no reference is kept
 * across a start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace aPlayer2.Tests
{
    /// <summary>
    /// The collection (Paths, tree, Rescan, Clear, collection view) and the side panels that read
    /// it, on a library of tagged MP3s: two artists, three albums, a quote in one name.
    /// </summary>
    public class CollectionTests
    {
        /// <summary>
        /// Read anew on each use because App.Stop clears frmMain's static fields, so a tree held
        /// from an earlier start would be stale.
        /// </summary>
        private static TreeView Tree
        {
            get { return frmMain.FilesCollection.treeCollection; }
        }

        /// <summary>
        /// The groups under the tree's first root node. An empty tree gives an empty array instead
        /// of throwing, so WaitFor conditions can poll it before any scan has filled the tree.
        /// </summary>
        private static string[] TopNodes()
        {
            return Tree.Nodes.Count == 0 ? new string[0] : Texts(Tree.Nodes[0].Nodes);
        }

        private static string[] Texts(TreeNodeCollection Nodes)
        {
            return Nodes.Cast<TreeNode>().Select(Node => Node.Text).ToArray();
        }

        /// <summary>
        /// Single throws when no group, or more than one group, has this text, so a duplicate group
        /// fails the test at once.
        /// </summary>
        private static TreeNode Top(string Text)
        {
            return Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(Node => Node.Text == Text);
        }

        /// <summary>
        /// The named control must be a Button, or the cast throws. PerformClick runs the click
        /// handler before returning.
        /// </summary>
        private static void Press(Control Parent, string Button)
        {
            ((Button)Parent.Controls[Button]).PerformClick();
        }

        /// <summary>
        /// Five tracks in three albums by two artists. "02 Two" and "10 Ten" share an album, so
        /// numeric and text order differ, and the quote in O'Brien goes through SQL quoting. The
        /// returned root holds only the two artist folders.
        /// </summary>
        private static string Library(string Name)
        {
            string Root = Media.Folder(Name);
            string Irish = Media.Folder(Name + "/O'Brien/Irish Songs");
            string First = Media.Folder(Name + "/Alpha Band/First");
            Media.Mp3(Irish, "01 Rain.mp3", 1, "O'Brien", "Irish Songs", "Rain", 1, "Folk");
            Media.Mp3(Irish, "02 Wind.mp3", 1, "O'Brien", "Irish Songs", "Wind", 2, "Folk");
            Media.Mp3(First, "02 Two.mp3", 1, "Alpha Band", "First", "Two", 2, "Rock");
            Media.Mp3(First, "10 Ten.mp3", 1, "Alpha Band", "First", "Ten", 10, "Rock");
            Media.Mp3(Media.Folder(Name + "/Alpha Band/Second"), "03 Three.mp3", 1, "Alpha Band", "Second", "Three", 3, "Rock");
            return Root;
        }

        /// <summary>
        /// A scan as the collection runs it, waited for until the tree shows the library.
        /// </summary>
        private static string Scanned(string Name)
        {
            // Both the cache count and the tree are awaited, because the tree fills separately
            // from Database.Files. Five groups is the default grouping of this library: Alpha
            // Band, First, Irish Songs, O'Brien and Second.
            string Root = Library(Name);
            frmMain.FilesCollection.AddFromPath(Root);
            Ui.WaitFor(() => Database.Files.Count == 5 && TopNodes().Length == 5);
            return Root;
        }

        [Fact]
        public void PathsScansTheListedFolderIntoTheTreeAndTheCache()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Root = Library("paths");

                App.Click("pathsToolStripMenuItem");
                frmCollection Paths = Application.OpenForms.OfType<frmCollection>().Single();
                ListBox Folders = (ListBox)Paths.Controls["listFolders"];
                // Add with an empty path, and then with a folder that does not exist, must leave
                // the folder list empty.
                Press(Paths, "buttonAdd");
                Paths.Controls["textPath"].Text = Path.Combine(Root, "missing");
                Press(Paths, "buttonAdd");
                Assert.Empty(Folders.Items);

                Paths.Controls["textPath"].Text = Root;
                Press(Paths, "buttonAdd");
                // Scan hides the Paths dialog and opens exactly one progress window, which must be
                // gone before the results are checked.
                Press(Paths, "buttonScan");
                Assert.False(Paths.Visible);
                Assert.Single(Application.OpenForms.OfType<frmProgress>());

                Ui.WaitFor(() => TopNodes().Length == 5 && !Application.OpenForms.OfType<frmProgress>().Any());
                Assert.True(Tree.Visible);
                // The default grouping lists artists and albums side by side in one sorted level.
                Assert.Equal(new[] { "Alpha Band", "First", "Irish Songs", "O'Brien", "Second" }, TopNodes());
                // A cache entry begins with track, artist, album and title, so "10" shows the
                // track number came from the tag.
                Assert.Equal(new[] { "10", "Alpha Band", "First", "Ten" },
                    Database.Files[Path.Combine(Root, "Alpha Band/First/10 Ten.mp3")].Take(4));
                Assert.Equal(5, Database.Files.Count);
            });
        }

        [Fact]
        public void CancelStopsAScanPartWay()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // The scan reads cancel/, then its only subfolder sub/, where a pipe holds it
                // until the test has pressed Cancel, then the library below sub/.
                string Top = Media.Mp3(Media.Folder("cancel"), "00 Top.mp3", 1, "Top", "Root", "Top", 1);
                // The scan reaches cancel/ first, then sub/, where the library lies beside a named
                // pipe.
                string Pipe = Path.Combine(Library("cancel/sub"), "pipe.mp3");
                // mkfifo creates a POSIX named pipe. Opening it blocks until the other end is
                // opened, and that is what holds the scan at this file.
                Process.Start(new ProcessStartInfo("mkfifo", "\"" + Pipe + "\"") { UseShellExecute = false }).WaitForExit();

                frmMain.FilesCollection.AddFromPath(Path.GetDirectoryName(Top));
                frmProgress Progress = Application.OpenForms.OfType<frmProgress>().Single();
                // Cancel is pressed only after the progress label shows Top's path, so at least
                // one file has been stored first.
                Ui.WaitFor(() => Progress.Controls["labelFile"].Text == Top);
                Press(Progress, "buttonCancel");
                Assert.False(Progress.Visible);
                // Opening the pipe for writing lets the blocked reader go on, so the scan can
                // notice the cancel and stop.
                Task Writer = Task.Run(() => File.OpenWrite(Pipe).Dispose());

                // Only Top is stored. Its artist "Top" and album "Root" make the two groups, and
                // nothing below sub/ is added.
                Ui.WaitFor(() => Database.Files.Count > 0 && TopNodes().Length == 2);
                Assert.Equal(new[] { "Root", "Top" }, TopNodes());
                Assert.Equal(new[] { Top }, Database.Files.Keys);
                // If nobody opened the pipe for reading, the writer task is still blocked. Opening
                // a read end releases it, so no thread stays stuck after the test.
                if (!Writer.Wait(0))
                {
                    File.OpenRead(Pipe).Dispose();
                }
            });
        }

        [Fact]
        public void TreeGroupsExpandsFiltersAndMakesPlaylistsThatSurviveARestart()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Root = Library("tree");

                // Typing in the filter of the empty collection keeps one first-run button, and a
                // folder dropped on it is scanned, which removes the button.
                TextBox Filter = App.Field<TextBox>(frmMain.FilesCollection, "textFilter");
                // Typing and then clearing the filter on an empty collection must still leave
                // exactly one first-run button, not a second one.
                Filter.Text = "x";
                Filter.Text = string.Empty;
                Assert.Single(frmMain.FilesCollection.Controls.Find("buttonFirstRun", false));
                Assert.False(Tree.Visible);
                DataObject Drop = new DataObject(DataFormats.FileDrop, new[] { Root });
                // The drop handler is called directly with a FileDrop object holding the library
                // root, as a drag from a file manager would deliver it.
                App.Call(frmMain.FilesCollection, "treeCollection_DragDrop", Tree,
                    new DragEventArgs(Drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Ui.WaitFor(() => TopNodes().Length == 5);
                Assert.True(Tree.Visible);
                Assert.Empty(frmMain.FilesCollection.Controls.Find("buttonFirstRun", false));

                ComboBox GroupBy = App.Field<ComboBox>(frmMain.FilesCollection, "comboGroupBy");
                // Changing the grouping rebuilds the tree, so the new top level is polled for
                // instead of asserted at once.
                GroupBy.SelectedItem = "Artist";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Alpha Band", "O'Brien" }));
                // Children are loaded when a node first expands: artist, then album, then tracks.
                TreeNode Artist = Top("O'Brien");
                // Before first expansion, a node holds one child with empty text, which stands for
                // its children not yet loaded.
                Assert.Equal(new[] { string.Empty }, Texts(Artist.Nodes));
                Artist.Expand();
                Assert.Equal(new[] { "Irish Songs" }, Texts(Artist.Nodes));
                Artist.Nodes[0].Expand();
                // The tracks are sorted here, so only which tracks appear is checked, not their
                // order.
                Assert.Equal(new[] { "Rain", "Wind" }, Texts(Artist.Nodes[0].Nodes).OrderBy(Text => Text));
                GroupBy.SelectedItem = "Album";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "First", "Irish Songs", "Second" }));
                GroupBy.SelectedItem = "Genre";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Folk", "Rock" }));
                GroupBy.SelectedItem = "Folder";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Alpha Band", "O'Brien" }));
                Top("Alpha Band").Expand();
                Assert.Equal(new[] { "First", "Second" }, Texts(Top("Alpha Band").Nodes).OrderBy(Text => Text));

                // Spaces in the filter match anything: "alpha sec" finds the folder Alpha Band/Second.
                GroupBy.SelectedItem = "Artist/Album";
                // The words are matched separately, so "alpha" finds Alpha Band and "sec" finds
                // Second. Under Artist/Album grouping these sit side by side at the top.
                Filter.Text = "alpha sec";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Alpha Band", "Second" }));

                // Enter sends the tracks whose artist, album or title holds the text.
                Filter.Text = "o'b";
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Irish Songs", "O'Brien" }));
                // '\r' is the character Enter sends in a KeyPress. Both tracks match "o'b" through
                // their artist, and they go into the current playlist.
                App.Call(frmMain.FilesCollection, "textFilter_KeyPress", Filter, new KeyPressEventArgs('\r'));
                Assert.Equal(new[] { "Rain", "Wind" }, App.Titles(App.Playlist));

                // A double click adds the selected node's tracks; the context menu makes a playlist.
                Filter.Text = string.Empty;
                Ui.WaitFor(() => TopNodes().Length == 5);
                Tree.SelectedNode = Top("Second");
                App.Call(frmMain.FilesCollection, "treeCollection_DoubleClick", Tree, EventArgs.Empty);
                // The double click appends to the current playlist after the two tracks added by
                // Enter.
                Assert.Equal(new[] { "Rain", "Wind", "Three" }, App.Titles(App.Playlist));
                // With no node selected, Create playlist makes no tab, so the count stays at the
                // single Default tab.
                Tree.SelectedNode = null;
                App.Click("CollectionCreatePlaylisttoolStripMenuItem");
                Assert.Equal(1, App.Get<TabControl>("tabPlaylists").TabCount);
                Tree.SelectedNode = Top("First");
                App.Click("CollectionCreatePlaylisttoolStripMenuItem");
                // The new tab is named after the selected node and becomes current, holding that
                // album's tracks in track order.
                Assert.Equal("First", App.Get<TabControl>("tabPlaylists").SelectedTab.Text);
                Assert.Equal(new[] { "Two", "Ten" }, App.Titles(App.Playlist));

                // Restart closes the window as a user would, so the saved tabs come back in order
                // with their tracks.
                App.Restart();
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Assert.Equal(new[] { "Default", "First" }, Tabs.TabPages.Cast<TabPage>().Select(Page => Page.Text));
                Tabs.SelectedIndex = 1;
                Assert.Equal(new[] { "Two", "Ten" }, App.Titles(App.Playlist));
                // The tree filled at start belongs to the UI thread, which paints it.
                Ui.WaitFor(() => TopNodes().Length == 5);
                // InvokeRequired is false when the control's handle was created on the calling
                // thread, which here is the UI thread.
                Assert.False(Tree.InvokeRequired);
            });
        }

        [Fact]
        public void RescanAddsNewFilesAndDropsMissingOnesAndClearEmptiesTheCollection()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Root = Scanned("rescan");
                string Ten = Path.Combine(Root, "Alpha Band/First/10 Ten.mp3");
                File.Delete(Ten);
                // The rescan must pick up Sun, drop the deleted Ten, and skip bad.mp3, so the
                // count goes 5 − 1 + 1 = 5.
                string Sun = Media.Mp3(Path.Combine(Root, "O'Brien/Irish Songs"), "03 Sun.mp3", 1, "O'Brien", "Irish Songs", "Sun", 3, "Folk");
                // A file whose tags can't be read is left out, as a scan leaves it out.
                File.WriteAllBytes(Path.Combine(Root, "O'Brien/bad.mp3"), Enumerable.Repeat((byte)0x41, 4096).ToArray());

                App.Click("rescanToolStripMenuItem");
                // The status strip is polled until it no longer shows "Checking", so the rescan
                // has finished before the count is read.
                Ui.WaitFor(() => Database.Files.ContainsKey(Sun) && !Database.Files.ContainsKey(Ten) && !App.Status.Contains("Checking"));
                Assert.Equal(5, Database.Files.Count);
                // Sun's track number 3 and its tags are read from the file itself.
                Assert.Equal(new[] { "3", "O'Brien", "Irish Songs", "Sun" }, Database.Files[Sun].Take(4));

                // Clear empties the cache, hides the tree, and shows the first-run button again.
                App.Click("clearToolStripMenuItem");
                Ui.WaitFor(() => Database.Files.Count == 0 && !Tree.Visible);
                Assert.True(frmMain.FilesCollection.Controls["buttonFirstRun"].Visible);
            });
        }

        [Fact]
        public void CollectionViewListsFollowsTheTreeFiltersPlaysAndMakesAPlaylist()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Scanned("view");

                App.Click("collectionViewToolStripMenuItem");
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                // The view tab is found by its page name, and its shown text is "Collection".
                Tabs.SelectedTab = Tabs.TabPages["tabCollectionView"];
                PlayList View = App.Playlist;
                Assert.Equal("Collection", Tabs.SelectedTab.Text);
                // The view is a virtual list, so VirtualListSize is its row count: all five
                // tracks.
                Assert.Equal(5, View.VirtualListSize);
                // The columns are sized to the first row, so its artist shows.
                Assert.True(View.Columns[1].Width > TextRenderer.MeasureText("Alpha Ba", View.Font).Width);

                // Selecting a node narrows the view to that node's three tracks. This is checked
                // without a wait, so it happens during the selection.
                Tree.SelectedNode = Top("Alpha Band");
                Assert.Equal(3, View.VirtualListSize);
                // The search box filters the view in the background: "second" leaves the one track
                // of the album Second.
                App.Get<TextBox>("textSearch").Text = "second";
                Ui.WaitFor(() => View.VirtualListSize == 1);

                View.SelectedIndices.Add(0);
                App.Call(View, "listPlaylist_DoubleClick", View, EventArgs.Empty);
                Ui.WaitFor(() => App.Status.StartsWith("Playing: Alpha Band \u00D7 Second \u00D7 Three"));

                // The view's rows become a new playlist named after the selected tree node, and it
                // becomes the current tab.
                App.Click("createPlaylistFromAllToolStripMenuItem");
                Assert.Equal("Alpha Band", Tabs.SelectedTab.Text);
                Assert.Equal(new[] { "Three" }, App.Titles(App.Playlist));

                // Its tab removed like a playlist's, the view no longer follows the tree.
                Tabs.SelectedTab = Tabs.TabPages["tabCollectionView"];
                // Once the tab is removed, the collection's NodeSelected delegate is null, so
                // selecting a node no longer reaches the view.
                App.Click("removeToolStripMenuItem");
                Tree.SelectedNode = Top("First");
                Assert.Null(App.Field<Delegate>(frmMain.FilesCollection, "NodeSelected"));
            });
        }

        [Fact]
        public void FileBrowserDoubleClickOpensAFolderOrAddsAFile()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Root = Library("browse");

                App.Click("fileBrowserToolStripMenuItem");
                FileBrowser Browser = frmMain.FilesBrowser;
                // Waits for a row with the text, selects it, and runs the browser's double-click,
                // as a user opening that row would.
                Action<string> DoubleClick = Text =>
                {
                    Ui.WaitFor(() => Browser.Items.Cast<ListViewItem>().Any(Item => Item.Text == Text));
                    Browser.Items.Cast<ListViewItem>().First(Item => Item.Text == Text).Selected = true;
                    App.Call(Browser, "OnDoubleClick", EventArgs.Empty);
                };
                // From the drive list down to the album's folder, as a user opens them.
                DoubleClick("/");
                foreach (string Folder in Path.Combine(Root, "O'Brien/Irish Songs").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    DoubleClick(Folder);
                }
                // The album folder lists a ".." row and its two files. Sorting makes the check
                // independent of the listing order.
                Assert.Equal(new[] { "..", "01 Rain.mp3", "02 Wind.mp3" }, Browser.Items.Cast<ListViewItem>().Select(Item => Item.Text).OrderBy(Text => Text));
                // Opening a folder stores it in BrowserPath, which is where the browser opens on
                // its next showing.
                Assert.Equal(Path.Combine(Root, "O'Brien/Irish Songs"), Properties.Settings.Default.BrowserPath);
                // Double-clicking a file adds it to the current playlist.
                DoubleClick("02 Wind.mp3");
                Assert.Equal(new[] { "Wind" }, App.Titles(App.Playlist));

                // Back in a folder that lost rows since it was left, the row left from is selected.
                string Shrink = Media.Folder("browse-shrink");
                foreach (string Name in new[] { "a", "b", "c" })
                {
                    Media.Folder("browse-shrink/" + Name);
                }
                // The menu is clicked twice and the browser is read again, so it opens from the
                // BrowserPath just set.
                App.Click("fileBrowserToolStripMenuItem");
                Properties.Settings.Default.BrowserPath = Shrink;
                App.Click("fileBrowserToolStripMenuItem");
                Browser = frmMain.FilesBrowser;
                // The last row is one of a, b or c. Deleting the other two shrinks the folder from
                // four rows to two while the test is inside Last.
                string Last = Browser.Items[Browser.Items.Count - 1].Text;
                DoubleClick(Last);
                foreach (string Name in new[] { "a", "b", "c" }.Where(Name => Name != Last))
                {
                    Directory.Delete(Path.Combine(Shrink, Name), true);
                }
                // After going back, the row that matches Last is selected, even though its old
                // position is now past the end of the list.
                DoubleClick("..");
                Assert.Equal(Shrink, Browser.currentDirectory.FullName);
                Assert.Equal(Last, Browser.SelectedItems[0].Text);

                // A folder deleted while shown leads back to the nearest folder still there.
                Directory.Delete(Path.Combine(Shrink, Last), true);
                // Last no longer exists, so opening it leads to Shrink, which now holds only the
                // ".." row.
                DoubleClick(Last);
                Assert.Equal(Shrink, Browser.currentDirectory.FullName);
                Assert.Equal(new[] { ".." }, Browser.Items.Cast<ListViewItem>().Select(Item => Item.Text));
            });
        }

        [Fact]
        public void ArtistBrowserListsTheArtistsAndADoubleClickFiltersTheTree()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Scanned("artists");

                App.Click("artistBrowserToolStripMenuItem");
                ArtistBrowser Artists = frmMain.ArtistsBrowser;
                // The browser lists each artist once, in sorted order.
                Assert.Equal(new[] { "Alpha Band", "O'Brien" }, Artists.Items.Cast<ListViewItem>().Select(Item => Item.Text));

                // The second row is O'Brien. Double-clicking it puts the name in the tree's
                // filter, which leaves that artist and album.
                Artists.Items[1].Selected = true;
                App.Call(Artists, "OnDoubleClick", EventArgs.Empty);
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "Irish Songs", "O'Brien" }));
                Assert.Equal("O'Brien", App.Field<TextBox>(frmMain.FilesCollection, "textFilter").Text);
            });
        }

        [Fact]
        public void SearchAddsTheMatchingTracksAndNothingWhenEmpty()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Scanned("search");

                App.Click("searchToolStripMenuItem");
                SearchCollection Search = frmMain.CollectionSearch;
                // Add with every field empty must add nothing to the playlist.
                Press(Search, "buttonAdd");
                Assert.Empty(App.Playlist.Items);

                // Both fields must match, in lower case and in part: "o'b" matches both of
                // O'Brien's tracks, and "wind" keeps one.
                Search.Controls["textArtist"].Text = "o'b";
                Search.Controls["textTitle"].Text = "wind";
                Press(Search, "buttonAdd");
                Assert.Equal(new[] { "Wind" }, App.Titles(App.Playlist));
            });
        }

        [Fact]
        public void AnUntaggedTrackKeepsTheTreeInEveryGrouping()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // A valid MP3 with no tag is stored with an empty artist, album and genre.
                string Root = Library("untagged");
                // The frame is repeated forty times to make the file's body.
                byte[] Frame = new byte[417];
                Frame[0] = 0xFF; Frame[1] = 0xFB; Frame[2] = 0x90;
                File.WriteAllBytes(Path.Combine(Root, "untagged.mp3"), Enumerable.Repeat(Frame, 40).SelectMany(Bytes => Bytes).ToArray());
                frmMain.FilesCollection.AddFromPath(Root);
                Ui.WaitFor(() => Database.Files.Count == 6 && TopNodes().Length > 0);
                // The untagged track adds two groups with empty text, one for its empty artist and
                // one for its empty album. They sort before the named groups.
                Assert.Equal(new[] { "", "", "Alpha Band", "First", "Irish Songs", "O'Brien", "Second" }, TopNodes());
                ComboBox GroupBy = App.Field<ComboBox>(frmMain.FilesCollection, "comboGroupBy");
                GroupBy.SelectedItem = "Genre";
                // Under Genre, the empty genre is one group beside Folk and Rock.
                Ui.WaitFor(() => TopNodes().SequenceEqual(new[] { "", "Folk", "Rock" }));
            });
        }

        [Fact]
        public void DoubleClickOnAllMusicWithNoFilterAddsTheWholeCollection()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Scanned("root");
                // The tree's root node with no filter set adds all five tracks of the collection.
                Tree.SelectedNode = Tree.Nodes[0];
                App.Call(frmMain.FilesCollection, "treeCollection_DoubleClick", Tree, EventArgs.Empty);
                Assert.Equal(5, App.Playlist.Items.Count);
            });
        }

        [Fact]
        public void AddsWhileTheCollectionViewIsCurrentMakeAPlaylist()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                string Root = Scanned("viewadds");
                App.Click("collectionViewToolStripMenuItem");
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                // Each step first makes the view current again, because each add moves the
                // selection to the tab it creates.
                Action ViewTab = () => Tabs.SelectedTab = Tabs.TabPages["tabCollectionView"];

                ViewTab();
                Tree.SelectedNode = Top("First");
                // While the view is current, an add goes into a new playlist named after the node,
                // not into the view.
                App.Click("CollectionAddToPlaylistToolStripMenuItem");
                Assert.Equal("First", Tabs.SelectedTab.Text);
                Assert.Equal(new[] { "Two", "Ten" }, App.Titles(App.Playlist));

                ViewTab();
                App.Click("searchToolStripMenuItem");
                frmMain.CollectionSearch.Controls["textTitle"].Text = "wind";
                Press(frmMain.CollectionSearch, "buttonAdd");
                // An add from the search makes a playlist named after the title typed.
                Assert.Equal("wind", Tabs.SelectedTab.Text);
                Assert.Equal(new[] { "Wind" }, App.Titles(App.Playlist));

                // The browser opens at the folder it was left in.
                ViewTab();
                Properties.Settings.Default.BrowserPath = Path.Combine(Root, "O'Brien/Irish Songs");
                App.Click("fileBrowserToolStripMenuItem");
                frmMain.FilesBrowser.Items.Cast<ListViewItem>().Single(Item => Item.Text == "01 Rain.mp3").Selected = true;
                App.Call(frmMain.FilesBrowser, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("01 Rain.mp3", Tabs.SelectedTab.Text);
                Assert.Equal(new[] { "Rain" }, App.Titles(App.Playlist));
                // The tabs are Default, Collection, First, wind and 01 Rain.mp3.
                Assert.Equal(5, Tabs.TabCount);

                // The tree's filter and Enter with nothing matching make no playlist.
                ViewTab();
                App.Field<TextBox>(frmMain.FilesCollection, "textFilter").Text = "zzz";
                // A null sender is accepted. A filter with no match makes no tab.
                App.Call(frmMain.FilesCollection, "textFilter_KeyPress", null, new KeyPressEventArgs('\r'));
                Assert.Equal(5, Tabs.TabCount);
            });
        }

        [Fact]
        public void CollectionViewOpensEmptyTakesAFilterOnOneRowAndComesBackAfterARestart()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                App.Click("collectionViewToolStripMenuItem");
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Tabs.SelectedTab = Tabs.TabPages["tabCollectionView"];
                PlayList View = App.Playlist;
                // Opened before any scan, the view has no rows.
                Assert.Equal(0, View.VirtualListSize);

                Scanned("viewfilter");
                Tree.SelectedNode = Top("Second");
                // One row, the single track of the album Second, without waiting.
                Assert.Equal(1, View.VirtualListSize);
                TextBox Filter = App.Get<TextBox>("textSearch");
                Filter.Text = "none";
                Ui.WaitFor(() => View.VirtualListSize == 0);
                // Cleared, the filter is gone and the first row sizes the columns again.
                Filter.Text = string.Empty;
                Ui.WaitFor(() => View.VirtualListSize == 1);
                // Clearing the search drops its cache, so the view falls back to the node's rows.
                Assert.Null(App.Field<object>(View, "SearchCache"));
                Assert.True(View.Columns[1].Width > TextRenderer.MeasureText("Alpha Ba", View.Font).Width);

                // Exit from the menu, as a user leaves, then a start.
                App.Click("exitToolStripMenuItem");
                App.Restart();
                Assert.NotNull(App.Get<TabControl>("tabPlaylists").TabPages["tabCollectionView"]);

                // With the collection tree closed, the view still closes.
                App.Click("fileBrowserToolStripMenuItem");
                App.Click("collectionToolStripMenuItem");
                Assert.Null(frmMain.FilesCollection);
                App.Click("collectionViewToolStripMenuItem");
                Assert.Null(App.Get<TabControl>("tabPlaylists").TabPages["tabCollectionView"]);
            });
        }

        [Fact]
        public void RandomInTheCollectionViewPicksFromTheWholeOfALargeCollection()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                FileCollection Collection = frmMain.FilesCollection;
                // All 200 tracks share one artist, one album and the empty genre, so only the
                // track rows grow.
                int Artist = Collection.GetArtistID("Many"), Album = Collection.GetAlbumID("Many"), Genre = Collection.GetGenreID(string.Empty);
                // BEGIN and COMMIT wrap the 200 inserts in one SQLite transaction.
                SqlCommand.Exec("BEGIN");
                for (int i = 0; i < 200; i++)
                {
                    Collection.AddTrack(Artist, Album, "T" + i, (i + 1).ToString(), Genre, 1000, "/many/" + i + ".mp3", 0);
                }
                SqlCommand.Exec("COMMIT");
                // The cache is filled again from the database, so the view sees the tracks
                // inserted directly.
                Database.CacheFiles();
                App.Click("collectionViewToolStripMenuItem");
                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Tabs.SelectedTab = Tabs.TabPages["tabCollectionView"];
                Ui.Pump(300);

                // Rows are built as they are shown or picked, and a pick near the end builds up to the last.
                PlayList View = App.Playlist;
                for (int i = 0; i < 100; i++)
                {
                    // Each of the 100 random picks must come back with a built row carrying a file
                    // name, wherever it falls among the 200.
                    Assert.StartsWith("/many/", View.GetRandomTrack().FileName);
                }
            });
        }

        [Fact]
        public void FileBrowserMenuWithNothingSelectedDoesNothing()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                App.Click("fileBrowserToolStripMenuItem");
                // With no browser row selected, neither menu item makes a tab or adds a track.
                App.Click("BrowserAddToPlaylistToolStripMenuItem");
                App.Click("BrowserCreatePlaylistToolStripMenuItem1");
                Assert.Equal(1, App.Get<TabControl>("tabPlaylists").TabCount);
                Assert.Empty(App.Playlist.Items);
            });
        }

        [Fact]
        public void ArtistBrowserFollowsClearAndANewScan()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                Scanned("stale");
                App.Click("artistBrowserToolStripMenuItem");
                ArtistBrowser Artists = frmMain.ArtistsBrowser;

                App.Click("clearToolStripMenuItem");
                Ui.WaitFor(() => Database.Files.Count == 0);
                // Clear empties the artist list at once, without reopening the browser.
                Assert.Empty(Artists.Items);
                frmMain.FilesCollection.AddFromPath(Path.GetDirectoryName(Media.Mp3(Media.Folder("stale2"), "01 Zed.mp3", 1, "Zed", "Last", "Zed", 1)));
                // One file gives the groups Zed and Last. After the new scan, the list holds only
                // that artist.
                Ui.WaitFor(() => Database.Files.Count == 1 && TopNodes().Length == 2);
                Assert.Equal(new[] { "Zed" }, Artists.Items.Cast<ListViewItem>().Select(Item => Item.Text));
            });
        }

        [Fact]
        public void DatabaseQuotesAliasesTrackNumbersAndUnreadableFiles()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // SqlSafe doubles each single quote, as SQL string literals need.
                Assert.Equal("O''Brien", Database.SqlSafe("O'Brien"));
                // RemoveAlias drops each " AS name" and keeps the columns in order.
                Assert.Equal("'Album', tabAlbums.ID, tabAlbums.Album",
                    Database.RemoveAlias("'Album' AS Type, tabAlbums.ID, tabAlbums.Album AS Value"));

                // A quoted name is stored once and found again.
                FileCollection Collection = frmMain.FilesCollection;
                int Artist = Collection.GetArtistID("O'Brien");
                // A second lookup of the same quoted name returns the stored ID, not a new row.
                Assert.Equal(Artist, Collection.GetArtistID("O'Brien"));

                // Numeric track numbers sort as numbers, and "3/12" is kept as text after them.
                int Album = Collection.GetAlbumID("Mixed");
                foreach (string Track in new[] { "3/12", "10", "2" })
                {
                    // '/' is replaced so "3/12" makes a file name and not a subfolder.
                    Collection.AddTrack(Artist, Album, "T" + Track, Track, Collection.GetGenreID(string.Empty), 1000, "/rules/" + Track.Replace('/', '-') + ".mp3", 0);
                }
                Database.CacheFiles();
                // The tracks are inserted as 3/12, 10, 2 and read back as 2, 10, 3/12. Numbers
                // compare as numbers (2 before 10, where text order would put "10" first), and
                // text comes after them.
                Assert.Equal(new[] { "2", "10", "3/12" },
                    FileCollection.GetTracksFromQuery("SELECT Path FROM tabTracks ORDER BY Track").Select(Track => Track.Details[0]));

                // A file TagLib can't read gives empty tags and Error, and a scan leaves it out.
                string Folder = Media.Folder("rules");
                File.WriteAllBytes(Path.Combine(Folder, "bad.mp3"), Enumerable.Repeat((byte)0x41, 4096).ToArray());
                TagLibWrapper Bad = new TagLibWrapper(Path.Combine(Folder, "bad.mp3"));
                // The wrapper does not throw. It sets Error and leaves the tags empty.
                Assert.True(Bad.Error);
                Assert.Equal(new[] { string.Empty, string.Empty, string.Empty }, new[] { Bad.Artist, Bad.Title, Bad.Track });
                Media.Mp3(Folder, "good.mp3", 1, "Good", "Album", "Fine", 4);
                Collection.AddFromPath(Folder);
                // Four entries are the three tracks above plus good.mp3. bad.mp3 is not stored.
                Ui.WaitFor(() => Database.Files.Count == 4);
                Assert.False(Database.Files.ContainsKey(Path.Combine(Folder, "bad.mp3")));
                // FileInfo gives the same layout as a cache entry: track, artist, album, title.
                Assert.Equal(new[] { "4", "Good", "Album", "Fine" }, FileCollection.FileInfo(Path.Combine(Folder, "good.mp3")).Take(4));
            });
        }
    }
}
