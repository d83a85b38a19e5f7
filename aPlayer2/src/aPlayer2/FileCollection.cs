/*
 * Shows the music library as a tree in a Windows Forms control and fills the database behind it
 * from folders on disk. The Add_To_Collection worker scans one folder at a time: it reads the tags
 * of supported files and inserts artist, album, genre, folder and track rows, reusing IDs through
 * per-run dictionaries, and each finished scan recaches Database and reloads the tree. The
 * Load_Collection worker queries the top level for the chosen grouping and filter off the UI
 * thread and hands the nodes back through Invoke. Deeper levels are queried only when a node is
 * expanded, through placeholder children. GetCriteria turns the filter text and a node's ancestry
 * into a SQL WHERE clause, which expansion and playlist building share. RescanCollection runs two
 * more workers at once, one adding new files under the scanned roots and one deleting rows for
 * files that are gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace aPlayer2
{
    public class FileCollection : UserControl
    {
        /// <summary>
        /// The grouping names offered in the combo box. Load_Collection_DoWork switches on these
        /// exact strings, and any text it doesn't match, "Folder" included, goes to the folder
        /// view.
        /// </summary>
        public static string[] SupportedGroups = { "Artist/Album", "Artist", "Album", "Genre", "Folder" };
        /// <summary>
        /// Scans one folder into the database at a time; AddFromPath queues any path that arrives
        /// while it is busy.
        /// </summary>
        BackgroundWorker Add_To_Collection = new BackgroundWorker();
        /// <summary>
        /// Builds the tree's top level off the UI thread. LoadCollection cancels it and restarts it
        /// when a new load is asked for mid-run.
        /// </summary>
        BackgroundWorker Load_Collection = new BackgroundWorker();
        private CommandButton buttonClearSearch;
        private ComboBox comboGroupBy;
        private CommandButton FirstRun;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        /// <summary>
        /// Paths waiting for Add_To_Collection, taken in arrival order by
        /// AddToCollection_RunWorkerCompleted.
        /// </summary>
        private Queue<string> PendingCollectionPaths;
        private TextBox textFilter;
        /// <summary>
        /// Set when a load is asked for while Load_Collection runs. The completed handler clears it
        /// and starts one fresh load with the current grouping and filter.
        /// </summary>
        private bool PendingLoad;
        /// <summary>
        /// Public because the static GetCriteria reads the selected node through
        /// frmMain.FilesCollection.
        /// </summary>
        public TreeView treeCollection;

        public event frmMain.NoArgsHandler NodeClicked;
        public event frmMain.NoArgsHandler NodeSelected;
        /// <summary>
        /// Reports a task name and a percentage. The handlers in this control send -1 once their
        /// task ends.
        /// </summary>
        public event Action<string, int> Status;
        /// <summary>
        /// Raised with the matched tracks when Enter is pressed in the filter box.
        /// </summary>
        public event Action<CollectionTrack[]> AddTracksToPlaylist;

        /// <summary>
        /// A tree node that keeps which kind of row it shows and that row's ID, so expansion and
        /// GetCriteria can query by ID; GetCriteria matches folders by their text instead.
        /// </summary>
        public class CollectionNode:TreeNode
        {
            /// <summary>
            /// One of "Artist", "Album", "Genre", "Folder" or "Track", as the queries produce it.
            /// It is empty only for the "All Music" root, which GetCriteria and AddToPlaylist read
            /// as the whole collection.
            /// </summary>
            public string NodeType;
            /// <summary>
            /// ID of the row in the table named by NodeType; -1 for the root.
            /// </summary>
            public int NodeID;
            public CollectionNode(string NodeType, int NodeID, string NodeText)
                : base(NodeText)
            {
                this.NodeType = NodeType;
                this.NodeID = NodeID;
            }
        }

        /// <summary>
        /// A track handed to the playlist: its path, plus the detail strings taken from the
        /// Database cache or read from the file.
        /// </summary>
        public struct CollectionTrack
        {
            public string FileName;
            public string[] Details;
        }

        public FileCollection()
        {
            InitializeComponent();

            // The saved grouping is set before the handler is attached, so this first assignment
            // doesn't start a load of its own.
            comboGroupBy.Text = Properties.Settings.Default.GroupBy;
            comboGroupBy.SelectedIndexChanged += comboGroupBy_SelectedIndexChanged;

            PendingCollectionPaths = new Queue<string>();

            // Progress goes to the progress window or, once that window is closed, to the Status
            // event.
            Add_To_Collection.WorkerReportsProgress = true;
            Add_To_Collection.WorkerSupportsCancellation = true;
            Add_To_Collection.DoWork += Add_To_Collection_DoWork;
            Add_To_Collection.RunWorkerCompleted += AddToCollection_RunWorkerCompleted;

            // Only cancellation is needed here, because LoadCollection cancels a running load
            // before it starts the next one.
            Load_Collection.WorkerSupportsCancellation = true;
            Load_Collection.DoWork += Load_Collection_DoWork;
            Load_Collection.RunWorkerCompleted += Load_Collection_RunWorkerCompleted;

            // The workers' Invoke needs this control's own handle: without it Mono runs the
            // delegate on the worker thread, and the tree is then never painted.
            CreateHandle();
        }

        /// <summary>
        /// Runs on the UI thread after each load, whether it finished or was cancelled. A load
        /// asked for in the meantime starts here and reads the combo and filter again, so it uses
        /// their latest values. A burst of keystrokes in the filter box therefore ends in one
        /// reload for the final text.
        /// </summary>
        void Load_Collection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.PendingLoad)
            {
                this.PendingLoad = false;
                this.Load_Collection.RunWorkerAsync(new string[] { this.comboGroupBy.Text, this.textFilter.Text });
            }
        }

        /// <summary>
        /// Builds the top level of the folder view. For each scanned folder, tabFolders keeps its
        /// parent with Parent = 0. The nested joins step from those rows to the scanned folders and
        /// then to their children, so the top level lists the folders directly inside each scanned
        /// folder. For example, after scanning D:\Music the rows are D:\ (Parent 0), D:\Music and
        /// D:\Music\Rock, and only Rock is listed. The filter is tested against the folder's full
        /// path.
        /// </summary>
        void LoadCollection_Folders(string Filter)
        {
            RecordSet Folders = new RecordSet("SELECT tabFolders.ID, tabFolders.Name FROM tabFolders INNER JOIN (SELECT tabFolders_2.ID FROM tabFolders tabFolders_2 INNER JOIN (SELECT ID FROM tabFolders tabFolders_1 WHERE (Parent = 0)) derivedtbl_1 ON tabFolders_2.Parent = derivedtbl_1.ID) derivedtbl_2 ON tabFolders.Parent = derivedtbl_2.ID" +
                (Filter != string.Empty ? " WHERE tabFolders.Path LIKE '%" + Database.SqlSafe(Filter) + "%'" : string.Empty));
            List<CollectionNode> NewNodes = new List<CollectionNode>(Folders.RecordCount);
            while (!Folders.EOF)
            {
                CollectionNode Node = new CollectionNode("Folder", (int)Folders.FieldValue(0), (string)Folders.FieldValue(1));
                // The empty child is a placeholder so the tree shows an expand arrow; ExpandNode
                // treats a first child that is not a CollectionNode as "not loaded yet" and
                // replaces it with real children.
                Node.Nodes.Add(string.Empty);
                NewNodes.Add(Node);
                Folders.MoveNext();
            }
            // Invoke waits until AddCollectionNodes has run on the UI thread, which owns the tree.
            this.Invoke(new Action<CollectionNode[]>(AddCollectionNodes), new object[] { NewNodes.ToArray() });
        }

        /// <summary>
        /// Runs on the Load_Collection thread. LoadCollection passes it a string pair: the
        /// grouping, then the filter text. It picks one or two select lists, runs each against the
        /// tracks joined to all four lookup tables, and makes one top-level node for each distinct
        /// row. The folder view goes to LoadCollection_Folders instead. A cancel request is checked
        /// after each node, and a cancelled run returns without touching the tree.
        /// </summary>
        private void Load_Collection_DoWork(object sender, DoWorkEventArgs e)
        {
            // Every query joins all four tables so that GetSearchCriteria can test album, artist,
            // title, folder path and genre whatever the grouping.
            string[] sqlFrom = { "tabTracks",
"INNER JOIN tabArtists ON tabTracks.Artist = tabArtists.ID",
"INNER JOIN tabAlbums ON tabTracks.Album = tabAlbums.ID",
"INNER JOIN tabGenres ON tabTracks.Genre = tabGenres.ID",
"INNER JOIN tabFolders ON tabTracks.Folder = tabFolders.ID",
};

            // Two slots, because "Artist/Album" lists artists and albums side by side at the top
            // level. The other groupings fill only the first slot, and the loop stops at the null
            // second one.
            string[] sqlSelect = new string[2];

            string GroupBy = ((string[])e.Argument)[0];
            string Filter = ((string[])e.Argument)[1];

            switch (GroupBy)
            {
                case "Artist/Album":
                    sqlSelect[0] = "'Artist' AS Type, tabArtists.ID, tabArtists.Artist AS Value";
                    sqlSelect[1] = "'Album' AS Type, tabAlbums.ID AS ID, tabAlbums.Album AS Value";
                    break;
                case "Artist":
                    sqlSelect[0] = "'Artist' AS Type, tabArtists.ID, tabArtists.Artist AS Value";
                    break;
                case "Album":
                    sqlSelect[0] = "'Album' AS Type, tabAlbums.ID, tabAlbums.Album AS Value";
                    break;
                case "Genre":
                    sqlSelect[0] = "'Genre' AS Type, tabGenres.ID, tabGenres.Genre AS Value";
                    break;
                default:
                    LoadCollection_Folders(Filter);
                    return;
            }

            List<CollectionNode> NewNodes = new List<CollectionNode>();

            for (int i = 0; i < 2; i++)
            {
                if (sqlSelect[i] == null) break;
                // The select list without its aliases serves as both GROUP BY and ORDER BY. As a
                // result, each artist, album or genre gives one row however many tracks it has.
                string sqlOrderBy = Database.RemoveAlias(sqlSelect[i]);
                string sql = "SELECT " + sqlSelect[i] + " FROM " + string.Join(" ", sqlFrom) +
                    (Filter != string.Empty ? " WHERE " + GetSearchCriteria(Filter, GroupBy) : string.Empty) +
                    " GROUP BY " + sqlOrderBy + " ORDER BY " + sqlOrderBy;
                RecordSet Nodes = new RecordSet(sql);
                // Capacity grows by each query's row count before its rows are added, so the list
                // is resized once per query.
                NewNodes.Capacity += Nodes.RecordCount;
                while (!Nodes.EOF)
                {
                    CollectionNode Node = new CollectionNode((string)Nodes.FieldValue(0), (int)Nodes.FieldValue(1), (string)Nodes.FieldValue(2));
                    // Placeholder child, as in LoadCollection_Folders.
                    Node.Nodes.Add(string.Empty);
                    NewNodes.Add(Node);
                    Nodes.MoveNext();
                    if (Load_Collection.CancellationPending) return;
                }
            }

            // Sorting by text merges the artist and album lists of "Artist/Album" into one
            // alphabetical list. Each query's ORDER BY alone would leave them in two blocks.
            NewNodes.Sort(CollectionNodePosition);
            this.Invoke(new Action<CollectionNode[]>(AddCollectionNodes), new object[] { NewNodes.ToArray() });
        }

        /// <summary>
        /// Runs on the UI thread. Replaces the whole tree with a single "All Music" root (empty
        /// NodeType, ID -1) that holds the new nodes, and opens it. The root's children are real
        /// nodes, so ExpandNode never queries for it.
        /// </summary>
        private void AddCollectionNodes(CollectionNode[] Nodes)
        {
            this.treeCollection.Nodes.Clear();
            this.treeCollection.Nodes.Add(new CollectionNode(string.Empty, -1, "All Music"));
            this.treeCollection.Nodes[0].Nodes.AddRange(Nodes);
            this.treeCollection.Nodes[0].Expand();
        }

        /// <summary>
        /// Runs on the Add_To_Collection thread with the path from AddFromPath. It lists the
        /// folders below the path and drops those without supported files, then stores the scanned
        /// folder's parent as a Parent = 0 row. It then adds each supported file that is not yet in
        /// tabTracks, reporting progress per file with the file name as state. Cancellation is
        /// checked before each folder, so the current folder always finishes first.
        /// </summary>
        private void Add_To_Collection_DoWork(object sender, DoWorkEventArgs e)
        {
            string source = (string)e.Argument;

            FileUtil fileUtility = new FileUtil(source);
            Add_To_Collection.ReportProgress(0, "Caching files");
            fileUtility.BuildFolderList();

            // i advances only when a folder is kept. A removal shifts the next folder into slot i,
            // and that folder must be tested too.
            for (int i = 0; i < fileUtility.FolderList.Count; )
            {
                if (!ContainsTracks(fileUtility.FolderList[i]))
                {
                    fileUtility.FolderList.Remove(fileUtility.FolderList[i]);
                    continue;
                }
                i++;
            }

            // Files are listed from the folders kept, the ones counted below, so the last report
            // is 100.
            fileUtility.BuildFileList();

            // The parent of the scanned folder is stored with Parent = 0 so GetFolderID's
            // recursion stops there and every folder below it gets a real parent ID. A drive root
            // has no parent, and an empty path stands for it.
            string parentPath = ParentPath(new DirectoryInfo(source));
            RecordSet rs = new RecordSet("SELECT ID FROM tabFolders WHERE Path = '" + Database.SqlSafe(parentPath) + "';");
            if (rs.EOF)
                SqlCommand.Exec("INSERT INTO tabFolders (Path, Parent, Name) VALUES ('" + Database.SqlSafe(parentPath) + "', 0, '" + Database.SqlSafe((new DirectoryInfo(source)).Name) + "');");

            rs = null;
            int completed = 0;
            int total = fileUtility.FileList.Count;
            // Per-run caches from tag text or folder path to row ID, so each distinct artist,
            // album, pair, genre or folder costs one database lookup per scan.
            Dictionary<string, int> Artists = new Dictionary<string, int>();
            Dictionary<string, int> Albums = new Dictionary<string, int>();
            // KeyValuePair compares both IDs, so the key here is the (artist, album) pair.
            Dictionary<KeyValuePair<int, int>, int> AlbumArtists = new Dictionary<KeyValuePair<int, int>, int>();
            Dictionary<string, int> Folders = new Dictionary<string, int>();
            Dictionary<string, int> Genres = new Dictionary<string, int>();

            foreach (DirectoryInfo di in fileUtility.FolderList)
            {
                if (Add_To_Collection.CancellationPending) break;

                int FolderID = 0;
                if (!Folders.TryGetValue(di.FullName, out FolderID))
                {
                    FolderID = GetFolderID(di.FullName);
                    Folders.Add(di.FullName, FolderID);
                }

                foreach (FileInfo fi in di.GetFiles())
                {
                    string strFile = fi.FullName;
                    if (this.FileSupported(strFile))
                    {
                        // GetTrackID returns 0 when no row has this path, so only files not yet
                        // stored are tagged and inserted; a file whose tags fail to read is
                        // skipped.
                        if (this.GetTrackID(strFile).Equals(0))
                        {
                            TagLibWrapper Tag = new TagLibWrapper(strFile);
                            if (!Tag.Error)
                            {
                                int ArtistID = 0;
                                if (!Artists.TryGetValue(Tag.Artist, out ArtistID))
                                {
                                    ArtistID = GetArtistID(Tag.Artist);
                                    Artists.Add(Tag.Artist, ArtistID);
                                }

                                int AlbumID = 0;
                                if (!Albums.TryGetValue(Tag.Album, out AlbumID))
                                {
                                    AlbumID = GetAlbumID(Tag.Album);
                                    Albums.Add(Tag.Album, AlbumID);
                                }

                                int ArtistAlbumID = 0;
                                if (!AlbumArtists.TryGetValue(new KeyValuePair<int, int>(ArtistID, AlbumID), out ArtistAlbumID))
                                {
                                    // Makes sure a tabArtistAlbums row exists for the pair; the ID
                                    // it returns is kept only in the cache.
                                    ArtistAlbumID = GetArtistAlbumID(ArtistID, AlbumID);
                                    AlbumArtists.Add(new KeyValuePair<int, int>(ArtistID, AlbumID), ArtistAlbumID);
                                }

                                int GenreID = 0;
                                if (!Genres.TryGetValue(Tag.Genre, out GenreID))
                                {
                                    GenreID = GetGenreID(Tag.Genre);
                                    Genres.Add(Tag.Genre, GenreID);
                                }

                                AddTrack(ArtistID, AlbumID, Tag.Title, Tag.Track, GenreID,
                                    Tag.Length, strFile, FolderID);
                            }
                        }
                    }

                    // Counted for every file in the folder, supported or not. The cast to double
                    // keeps the division from truncating: the 50th of 200 files gives 25, where
                    // integer division would give 0.
                    ++completed;
                    double current = (double)completed / total * 100;
                    Add_To_Collection.ReportProgress((int)current, strFile);
                }
            }
        }

        /// <summary>
        /// Starts a scan of srcPath, or queues the path if a scan is running;
        /// AddToCollection_RunWorkerCompleted starts the queued path later. Each scan that starts
        /// opens its own progress window. Cancel in that window asks the scan to stop, and the
        /// window's UpdateProgress receives progress until the window is closed.
        /// </summary>
        public void AddFromPath(string srcPath)
        {
            if (Add_To_Collection.IsBusy)
            {
                PendingCollectionPaths.Enqueue(srcPath);
                return;
            }

            frmProgress pBar = new frmProgress();
            pBar.CancelProcess += new frmMain.NoArgsHandler(pBar_CancelProcess);
            pBar.FormClosed += new FormClosedEventHandler(pBar_FormClosed);
            Add_To_Collection.ProgressChanged += new ProgressChangedEventHandler(pBar.UpdateProgress);
            pBar.Visible = true;
            pBar.BringToFront();

            Add_To_Collection.RunWorkerAsync(srcPath);
        }

        /// <summary>
        /// Cancellation is only a request: Add_To_Collection_DoWork stops before its next folder.
        /// </summary>
        private void pBar_CancelProcess()
        {
            Add_To_Collection.CancelAsync();
        }

        /// <summary>
        /// Once the progress window is closed mid-scan, the rest of the progress goes to the Status
        /// event. Removing the handler through a new delegate works because delegates with the same
        /// target and method compare equal.
        /// </summary>
        private void pBar_FormClosed(object sender, FormClosedEventArgs e)
        {
            frmProgress pBar = (frmProgress)sender;
            Add_To_Collection.ProgressChanged -= new ProgressChangedEventHandler(pBar.UpdateProgress);
            Add_To_Collection.ProgressChanged += new ProgressChangedEventHandler(Add_To_Collection_ProgressChanged);
        }

        private void Add_To_Collection_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Status("Updating collection", e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the UI thread after each scan. The Status handler is detached so the next scan
        /// starts with only its own window; this does nothing if the window was never closed.
        /// Database.CacheFiles refreshes the path cache that LoadCollection and the rescans read. A
        /// queued path starts the next scan before any reload, so the tree is rebuilt once, after
        /// the last scan.
        /// </summary>
        private void AddToCollection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Add_To_Collection.ProgressChanged -= new ProgressChangedEventHandler(Add_To_Collection_ProgressChanged);
            Database.CacheFiles();

            if (PendingCollectionPaths.Count > 0)
            {
                AddFromPath(PendingCollectionPaths.Dequeue());
                return;
            }

            // FirstRun is set once DoFirstRun has run. Now that files exist, the button is
            // disposed and the tree is shown again.
            if (FirstRun != null)
            {
                treeCollection.Visible = true;
                FirstRun.Dispose();
            }

            this.Status("Updating collection", -1);
            LoadCollection();
        }

        /// <summary>
        /// The cast throws for a node that isn't a CollectionNode; every node this control adds is
        /// one.
        /// </summary>
        public void AddToPlaylist(PlayList Playlist, TreeNode Node)
        {
            AddToPlaylist(Playlist, (CollectionNode)Node);
        }

        /// <summary>
        /// The root adds every cached file. Any other node adds the tracks that GetCriteria()
        /// matches, and GetCriteria() reads the tree's selected node and the filter text.
        /// </summary>
        public void AddToPlaylist(PlayList Playlist, CollectionNode Node)
        {
            if (Node.NodeType == string.Empty) Playlist.AddTracksFromList(Database.AllFiles());
            else Playlist.AddTracksFromList(GetTracksFromCriteria(GetCriteria()));
        }

        /// <summary>
        /// Inserts one track row. A track value that parses as an integer is written as a number,
        /// and anything else as quoted text: "7" gives 7, "7/12" gives '7/12', and null gives ''.
        /// </summary>
        public void AddTrack(int ArtistID, int AlbumID, string Title, string Track, int Genre, int Length, string Path, int FolderID)
        {
            int TrackNumber;
            string sqlTrack = int.TryParse(Track, NumberStyles.Integer, CultureInfo.InvariantCulture, out TrackNumber)
                ? TrackNumber.ToString(CultureInfo.InvariantCulture)
                : "'" + Database.SqlSafe(Track ?? string.Empty) + "'";
            SqlCommand.Exec("INSERT INTO tabTracks (Artist, Album, Title, Track, Genre, Length, Path, Folder) VALUES ("
                + ArtistID + ", " + AlbumID + ", '" + Database.SqlSafe(Title) + "', " + sqlTrack + ", " + Genre + ", " + Length + ", '" + Database.SqlSafe(Path) + "', " + FolderID + ");");
        }

        private void buttonClearSearch_Click(object sender, EventArgs e)
        {
            textFilter.Text = string.Empty;
        }

        private void CancelAddFromPath()
        {
            Add_To_Collection.CancelAsync();
        }

        /// <summary>
        /// Runs on its own worker, started by RescanCollection. Deletes the tabTracks row of every
        /// cached path whose file no longer exists, and leaves the other tables as they are.
        /// Progress is reported before the count advances, so 4 files report 0, 25, 50 and 75.
        /// </summary>
        private void CheckForDeadFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker Worker = (BackgroundWorker)sender;

            int i = 0;
            int cFiles = Database.Files.Count;
            foreach (string DBFile in Database.Files.Keys)
            {
                if (!File.Exists(DBFile))
                {
                    SqlCommand.Exec("DELETE FROM tabTracks WHERE Path = '" + Database.SqlSafe(DBFile) + "';");
                }

                float percentDone = (float)i / cFiles * 100.0F;
                Worker.ReportProgress((int)percentDone);
                ++i;
            }
        }

        private void CheckForDeadFiles_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Status("Checking existing files", e.ProgressPercentage);
        }

        private void CheckForDeadFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Status("Checking existing files", -1);

            // This check can end after the one for new files, so it reloads the cache as well.
            Database.CacheFiles();
            LoadCollection();
        }

        /// <summary>
        /// Empties the collection tables, then recaches and reloads. With no cached files,
        /// LoadCollection shows the first-run button.
        /// </summary>
        public void ClearCollection()
        {
            SqlCommand.Exec("DELETE FROM tabArtists; DELETE FROM tabAlbums; DELETE FROM tabArtistAlbums; DELETE FROM tabTracks; DELETE FROM tabFolders;");
            Database.CacheFiles();
            LoadCollection();
        }

        /// <summary>
        /// Stores the choice in the settings value the constructor reads, reloads with it, and
        /// gives focus back to the tree.
        /// </summary>
        private void comboGroupBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            Properties.Settings.Default.GroupBy = comboGroupBy.Text;
            LoadCollection();
            treeCollection.Focus();
        }

        /// <summary>
        /// Returns true as soon as one supported file is found in Folder or in any folder below it,
        /// searching depth-first. An exception while listing this folder ends the search here with
        /// false. A subfolder that fails only returns false for its own branch.
        /// </summary>
        private bool ContainsTracks(DirectoryInfo Folder)
        {
            try
            {
                foreach (FileInfo file in Folder.GetFiles())
                    if (FileBrowser.Supported(file.Name))
                        return true;
                foreach (DirectoryInfo dir in Folder.GetDirectories())
                    if (ContainsTracks(dir))
                        return true;
            }
            catch (Exception)
            { }
            return false;
        }

        private void DoFirstRun()
        {
            // The button and its handlers are made once while the collection stays empty.
            if (FirstRun != null && !FirstRun.IsDisposed) return;
            // The tree is hidden while the button takes its place;
            // AddToCollection_RunWorkerCompleted shows it again.
            treeCollection.Visible = false;
            FirstRun = new CommandButton();
            FirstRun.Location = new System.Drawing.Point(3, 25);
            FirstRun.Name = "buttonFirstRun";
            // Width - 6 leaves 3 pixels on each side, matching the x of 3, and the Left and Right
            // anchors keep that margin when the control is resized.
            FirstRun.Size = new System.Drawing.Size(Width - 6, 60);
            FirstRun.Text = "File collection is currently empty, drag folders here or click me.";
            FirstRun.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            FirstRun.Click += new EventHandler(FirstRun_Click);
            FirstRun.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeCollection_DragEnter);
            FirstRun.DragDrop += new DragEventHandler(treeCollection_DragDrop);
            FirstRun.AllowDrop = true;
            // The control itself also accepts dropped folders, with the same handlers as the tree.
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeCollection_DragEnter);
            this.DragDrop += new DragEventHandler(treeCollection_DragDrop);
            this.AllowDrop = true;
            Controls.Add(FirstRun);
        }

        /// <summary>
        /// Fills a folder node. Its subfolders come first, by name, each with a placeholder. Its
        /// tracks follow, by track number, without placeholders, so they can't expand. With filter
        /// text, both queries match on the path, with each space widened to a % wildcard: "live
        /// rock" matches any path containing "live" followed later by "rock".
        /// </summary>
        private void ExpandNode_Folder(CollectionNode Node)
        {
            RecordSet rs;

            if (frmMain.FilesCollection.textFilter.Text == string.Empty)
                rs = new RecordSet("SELECT tabFolders.ID, tabFolders.Name FROM tabFolders WHERE tabFolders.Parent = " + Node.NodeID + " ORDER BY tabFolders.Name");
            else
                rs = new RecordSet("SELECT tabFolders.ID, tabFolders.Name FROM tabFolders WHERE tabFolders.Parent = " + Node.NodeID + " AND tabFolders.Path LIKE '%" + Database.SqlSafe(frmMain.FilesCollection.textFilter.Text).Replace(' ', '%') + "%' ORDER BY tabFolders.Name");

            List<CollectionNode> NewNodes = new List<CollectionNode>(rs.RecordCount);
            while (!rs.EOF)
            {
                CollectionNode NewNode = new CollectionNode("Folder", (int)rs.FieldValue(0), (string)rs.FieldValue(1));
                NewNode.Nodes.Add(string.Empty);
                NewNodes.Add(NewNode);
                rs.MoveNext();
            }

            if (frmMain.FilesCollection.textFilter.Text == string.Empty)
                rs = new RecordSet("SELECT tabTracks.ID, tabTracks.Title FROM tabTracks WHERE tabTracks.Folder = " + Node.NodeID + " ORDER BY tabTracks.Track");
            else
                rs = new RecordSet("SELECT tabTracks.ID, tabTracks.Title FROM tabTracks WHERE tabTracks.Folder = " + Node.NodeID + " AND tabTracks.Path LIKE '%" + Database.SqlSafe(frmMain.FilesCollection.textFilter.Text).Replace(' ', '%') + "%' ORDER BY tabTracks.Track");

            NewNodes.Capacity += rs.RecordCount;
            while (!rs.EOF)
            {
                NewNodes.Add(new CollectionNode("Track", (int)rs.FieldValue(0), (string)rs.FieldValue(1)));
                rs.MoveNext();
            }

            Node.Nodes.AddRange(NewNodes.ToArray());
        }

        private void ExpandNode(CollectionNode Node)
        {
            // A first child that is a CollectionNode, not the placeholder, means the node was
            // expanded before (a real child's text may be empty), so its children are kept.
            if (Node.Nodes[0] is CollectionNode) return;

            // Removes the placeholder before the real children are added.
            Node.Nodes.Clear();
            string sqlSelect = string.Empty;
            // The child kind follows the parent: artists and genres open into albums, and albums
            // open into tracks. Folders, and any other type, go to ExpandNode_Folder.
            switch (Node.NodeType)
            {
                case "Artist":
                    sqlSelect = "'Album' AS Type, tabAlbums.ID, tabAlbums.Album AS Value";
                    break;
                case "Album":
                    sqlSelect = "'Track' AS Type, tabTracks.ID, tabTracks.Title AS Value";
                    break;
                case "Genre":
                    sqlSelect = "'Album' AS Type, tabAlbums.ID, tabAlbums.Album AS Value";
                    break;
                default:
                    ExpandNode_Folder(Node);
                    return;
            }

            List<CollectionNode> NewNodes;
            string sqlOrderBy = Database.RemoveAlias(sqlSelect);
            // GetCriteria(Node) narrows the query to tracks under this node and its ancestors,
            // plus the filter. Example: in the "Artist/Album" view, opening album 12 under artist
            // 5 gives "tabTracks.Album = 12 AND tabTracks.Artist = 5".
            string sql = "SELECT " + sqlSelect +
                " FROM tabTracks" +
                " INNER JOIN tabArtists ON tabTracks.Artist = tabArtists.ID" +
                " INNER JOIN tabAlbums ON tabTracks.Album = tabAlbums.ID" +
                " INNER JOIN tabGenres ON tabTracks.Genre = tabGenres.ID" +
                " INNER JOIN tabFolders ON tabTracks.Folder = tabFolders.ID" +
                " WHERE " + GetCriteria(Node) +
                " GROUP BY " + sqlOrderBy +
                " ORDER BY " + sqlOrderBy;

            RecordSet Nodes = new RecordSet(sql);
            NewNodes = new List<CollectionNode>(Nodes.RecordCount);
            while (!Nodes.EOF)
            {
                CollectionNode ChildNode = new CollectionNode((string)Nodes.FieldValue(0), (int)Nodes.FieldValue(1), (string)Nodes.FieldValue(2));
                // Tracks get no placeholder, so they show no expand arrow.
                if (ChildNode.NodeType != "Track") ChildNode.Nodes.Add(string.Empty);
                NewNodes.Add(ChildNode);
                Nodes.MoveNext();
            }
            Node.Nodes.AddRange(NewNodes.ToArray());
        }

        /// <summary>
        /// Returns the track number, artist, album, title and length stored for a path, or null
        /// when the path has no row.
        /// </summary>
        public static string[] FileInfo(string Path)
        {
            // The casts make RecordSet read Track and Length as strings, as Database.CacheFiles does.
            RecordSet rs = new RecordSet("SELECT CAST(Track AS TEXT), tabArtists.Artist, tabAlbums.Album, Title, CAST(Length AS TEXT) FROM tabTracks INNER JOIN tabArtists ON tabArtists.ID = tabTracks.Artist INNER JOIN tabAlbums ON tabAlbums.ID = tabTracks.Album WHERE Path = '" + Database.SqlSafe(Path) + "';");
            if (!rs.EOF)
                return new string[] { (string)rs.FieldValue(0), (string)rs.FieldValue(1), (string)rs.FieldValue(2), (string)rs.FieldValue(3), (string)rs.FieldValue(4) };
            return null;
        }

        /// <summary>
        /// Accepts a name by its extension alone, ignoring case: ".mp3", ".ogg", ".wma", ".m4a" or
        /// ".flac".
        /// </summary>
        private bool FileSupported(string srcFile)
        {
            srcFile = srcFile.ToLower();
            if (!(srcFile.EndsWith(".mp3") || srcFile.EndsWith(".ogg") || srcFile.EndsWith(".wma") || srcFile.EndsWith(".m4a") || srcFile.EndsWith(".flac")))
                return false;
            return true;
        }

        /// <summary>
        /// Lets the user pick folders. Each chosen path goes through AddFromPath, so all paths
        /// after the first queue behind the running scan.
        /// </summary>
        private void FirstRun_Click(object sender, EventArgs e)
        {
            frmCollection CollectPathsWindow = new frmCollection();
            CollectPathsWindow.ScanCollection += new frmCollection.StringArrayHandler(Paths_ScanCollection);
            CollectPathsWindow.Visible = true;
            CollectPathsWindow.BringToFront();
        }

        /// <summary>
        /// Looks the album up by name. On a miss it inserts the album and calls itself again to
        /// read back the new ID. GetArtistID and GetGenreID work the same way.
        /// </summary>
        public int GetAlbumID(string AlbumName)
        {
            string sqlAlbum = Database.SqlSafe(AlbumName);
            RecordSet rs = new RecordSet("SELECT ID FROM tabAlbums WHERE Album = '" + sqlAlbum + "';");
            if (!rs.EOF) return (int)rs.FieldValue(0);
            SqlCommand.Exec("INSERT INTO tabAlbums (Album) VALUES ('" + sqlAlbum + "');");
            return this.GetAlbumID(AlbumName);
        }

        /// <summary>
        /// The same lookup-or-insert pattern, keyed on the artist and album IDs.
        /// </summary>
        public int GetArtistAlbumID(int ArtistID, int AlbumID)
        {
            RecordSet rs = new RecordSet("SELECT ID FROM tabArtistAlbums WHERE Artist = " + ArtistID + " AND Album = " + AlbumID + ";");
            if (!rs.EOF) return (int)rs.FieldValue(0);
            SqlCommand.Exec("INSERT INTO tabArtistAlbums (Artist, Album) VALUES (" + ArtistID + ", " + AlbumID + ");");
            return this.GetArtistAlbumID(ArtistID, AlbumID);
        }

        public int GetArtistID(string ArtistName)
        {
            string sqlArtist = Database.SqlSafe(ArtistName);
            RecordSet rs = new RecordSet("SELECT ID FROM tabArtists WHERE Artist = '" + sqlArtist + "';");
            if (!rs.EOF) return (int)rs.FieldValue(0);
            SqlCommand.Exec("INSERT INTO tabArtists (Artist) VALUES ('" + sqlArtist + "');");
            return this.GetArtistID(ArtistName);
        }

        public int GetGenreID(string Genre)
        {
            string sqlGenre = Database.SqlSafe(Genre);
            RecordSet rs = new RecordSet("SELECT ID FROM tabGenres WHERE Genre = '" + sqlGenre + "';");
            if (!rs.EOF) return (int)rs.FieldValue(0);
            SqlCommand.Exec("INSERT INTO tabGenres (Genre) VALUES ('" + sqlGenre + "');");
            return this.GetGenreID(Genre);
        }

        /// <summary>
        /// Criteria for the tree's selected node. The method is static, so it reaches the control
        /// through frmMain.FilesCollection.
        /// </summary>
        public static string GetCriteria()
        {
            return GetCriteria((CollectionNode)frmMain.FilesCollection.treeCollection.SelectedNode);
        }

        /// <summary>
        /// Builds the body of a WHERE clause. It starts with the search criteria from the filter
        /// text, then adds one condition for each node from Node up to level 1, all joined with
        /// AND. The level-0 root, a null node or a node with an empty type adds nothing, so with no
        /// filter the result is empty. Folders match by their name anywhere in the track path; the
        /// other types match by ID.
        /// </summary>
        public static string GetCriteria(CollectionNode Node)
        {
            string Criteria = string.Empty;

            if (frmMain.FilesCollection.textFilter.Text != string.Empty)
                Criteria = GetSearchCriteria(frmMain.FilesCollection.textFilter.Text, frmMain.FilesCollection.comboGroupBy.Text);

            if ((Node != null) && (Node.NodeType != string.Empty))
            {
                // i counts the levels left while Node steps to its parent each turn, so level 0 is
                // never reached.
                for (int i = Node.Level; i >= 1; Node = (CollectionNode)Node.Parent, i--)
                {
                    if (Criteria != string.Empty) Criteria += " AND ";
                    switch (Node.NodeType)
                    {
                        case "Folder":
                            Criteria += "tabTracks.Path LIKE '%" + Database.SqlSafe(Node.Text) + "%'";
                            break;
                        case "Artist":
                            Criteria += "tabTracks.Artist = " + Node.NodeID;
                            break;
                        case "Album":
                            Criteria += "tabTracks.Album = " + Node.NodeID;
                            break;
                        case "Track":
                            Criteria += "tabTracks.ID = " + Node.NodeID;
                            break;
                        case "Genre":
                            Criteria += "tabTracks.Genre = " + Node.NodeID;
                            break;
                    }
                }
            }

            return Criteria;
        }

        /// <summary>
        /// Returns the ID for a folder path, inserting the folder and any missing ancestors. It
        /// recurses toward the root until it finds a stored path, then inserts on the way back
        /// down. Example: with D:\ stored as ID 1, asking for D:\Music\Rock inserts D:\Music under
        /// 1, then Rock under D:\Music's ID. When a parent's lookup gives 0, nothing is inserted
        /// and 0 is returned.
        /// </summary>
        public int GetFolderID(string Path)
        {
            int FolderID = 0;

            RecordSet rs = new RecordSet("SELECT ID FROM tabFolders WHERE Path = '" + Database.SqlSafe(Path) + "';");
            if (!rs.EOF)
            {
                return (int)rs.FieldValue(0);
            }
            else
            {
                DirectoryInfo di = new DirectoryInfo(Path);
                int ParentID = this.GetFolderID(ParentPath(di));
                if (ParentID > 0)
                {
                    SqlCommand.Exec("INSERT INTO tabFolders (Path, Parent, Name) VALUES ('" + Database.SqlSafe(Path) + "', " + ParentID + ", '" + Database.SqlSafe(di.Name) + "');");
                    FolderID = GetFolderID(Path);
                }
            }
            return FolderID;
        }

        /// <summary>
        /// Empty for a drive root, which has no parent; Add_To_Collection_DoWork stores that empty
        /// path when a drive root is scanned.
        /// </summary>
        private static string ParentPath(DirectoryInfo Folder)
        {
            return Folder.Parent == null ? string.Empty : Folder.Parent.FullName;
        }

        /// <summary>
        /// 0 means the path has no tabTracks row, and callers rely on that to skip files already
        /// stored.
        /// </summary>
        public int GetTrackID(string Path)
        {
            string sqlPath = Database.SqlSafe(Path);
            int TrackID = 0;
            RecordSet rs = new RecordSet("SELECT ID FROM tabTracks WHERE Path = '" + sqlPath + "';");
            if (!rs.EOF)
                TrackID = (int)rs.FieldValue(0);
            return TrackID;
        }

        /// <summary>
        /// Tracks matching Criteria, ordered by album and then track. The joins are needed because
        /// the filter part from GetCriteria can test artist, album, genre and folder columns.
        /// </summary>
        public static CollectionTrack[] GetTracksFromCriteria(string Criteria)
        {
            return GetTracksFromQuery("SELECT tabTracks.Path FROM tabTracks" +
                " INNER JOIN tabArtists ON tabTracks.Artist = tabArtists.ID" +
                " INNER JOIN tabAlbums ON tabTracks.Album = tabAlbums.ID" +
                " INNER JOIN tabGenres ON tabTracks.Genre = tabGenres.ID" +
                " INNER JOIN tabFolders ON tabTracks.Folder = tabFolders.ID" +
                " WHERE " + Criteria +
                " ORDER BY tabAlbums.Album, tabTracks.Track");
        }

        /// <summary>
        /// Expects the path in the query's first column. Details come from the Database.Files cache
        /// when the path is there, and are read from the file otherwise. The array is sized from
        /// RecordCount, and rows fill it in query order.
        /// </summary>
        public static CollectionTrack[] GetTracksFromQuery(string Query)
        {
            RecordSet rs = new RecordSet(Query);
            CollectionTrack[] TrackInfo = new CollectionTrack[rs.RecordCount];
            int iTrack = 0;
            while (!rs.EOF)
            {
                string file = (string)rs.FieldValue(0);

                string[] details;
                if (!Database.Files.TryGetValue(file, out details))
                    details = PlayList.ReadFileInfo(file);

                TrackInfo[iTrack] = new CollectionTrack() { FileName = file, Details = details };
                rs.MoveNext(); ++iTrack;
            }
            return TrackInfo;
        }

        /// <summary>
        /// Creates and places the child controls and wires the tree and filter handlers; DoFirstRun
        /// makes the first-run button separately.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeCollection = new System.Windows.Forms.TreeView();
            this.comboGroupBy = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonClearSearch = new CommandButton();
            this.textFilter = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();

            this.treeCollection.AllowDrop = true;
            this.treeCollection.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.treeCollection.Location = new System.Drawing.Point(3, 3);
            this.treeCollection.Name = "treeCollection";
            this.treeCollection.Size = new System.Drawing.Size(221, 380);
            this.treeCollection.TabIndex = 0;
            this.treeCollection.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeCollection_BeforeExpand);
            this.treeCollection.DoubleClick += new System.EventHandler(this.treeCollection_DoubleClick);
            this.treeCollection.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeCollection_DragDrop);
            this.treeCollection.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeCollection_AfterSelect);
            this.treeCollection.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeCollection_DragEnter);
            this.treeCollection.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeCollection_NodeMouseClick);
            this.treeCollection.ItemDrag += new ItemDragEventHandler(treeCollection_ItemDrag);

            this.comboGroupBy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.comboGroupBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboGroupBy.FormattingEnabled = true;
            this.comboGroupBy.Items.AddRange(FileCollection.SupportedGroups);
            this.comboGroupBy.Location = new System.Drawing.Point(6, 17);
            this.comboGroupBy.Name = "comboGroupBy";
            this.comboGroupBy.Size = new System.Drawing.Size(88, 21);
            this.comboGroupBy.TabIndex = 1;

            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.comboGroupBy);
            this.groupBox1.Location = new System.Drawing.Point(124, 389);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(100, 49);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "View";

            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.buttonClearSearch);
            this.groupBox2.Controls.Add(this.textFilter);
            this.groupBox2.Location = new System.Drawing.Point(3, 389);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(118, 49);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filter";

            this.buttonClearSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearSearch.ForeColor = System.Drawing.Color.Maroon;
            this.buttonClearSearch.Location = new System.Drawing.Point(91, 17);
            this.buttonClearSearch.Name = "buttonClearSearch";
            this.buttonClearSearch.Size = new System.Drawing.Size(21, 20);
            this.buttonClearSearch.TabIndex = 1;
            this.buttonClearSearch.Text = "X";
            this.buttonClearSearch.Click += new System.EventHandler(this.buttonClearSearch_Click);

            this.textFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textFilter.Location = new System.Drawing.Point(6, 17);
            this.textFilter.Name = "textFilter";
            this.textFilter.Size = new System.Drawing.Size(81, 20);
            this.textFilter.TabIndex = 0;
            this.textFilter.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textFilter.TextChanged += new System.EventHandler(this.textFilter_TextChanged);
            this.textFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textFilter_KeyPress);

            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.treeCollection);
            this.Name = "FileCollection";
            this.Size = new System.Drawing.Size(227, 441);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Entry point for every reload. An empty file cache shows the first-run button instead. If
        /// a load is already running, this one is marked pending and the running one is cancelled;
        /// the completed handler then starts the next. The grouping and filter are passed as values
        /// because the worker runs off the UI thread.
        /// </summary>
        public void LoadCollection()
        {
            if (Database.Files.Count == 0)
            {
                DoFirstRun();
                return;
            }

            if (Load_Collection.IsBusy)
            {
                this.PendingLoad = true;
                Load_Collection.CancelAsync();
                return;
            }

            Load_Collection.RunWorkerAsync(new string[] { comboGroupBy.Text, textFilter.Text });
        }

        /// <summary>
        /// Orders nodes by text with String.CompareTo, which uses the current culture.
        /// </summary>
        private int CollectionNodePosition(CollectionNode n1, CollectionNode n2)
        {
            return n1.Text.CompareTo(n2.Text);
        }

        /// <summary>
        /// Turns the filter into a LIKE pattern, with each space widened to %: "pink floyd" gives
        /// '%pink%floyd%', which matches the two words with anything between them. The folder view
        /// tests only the track path. Other views test album, artist, title, folder path and genre,
        /// in brackets so that GetCriteria can AND more conditions after them.
        /// </summary>
        private static string GetSearchCriteria(string Criteria, string GroupBy)
        {
            Criteria = Database.SqlSafe(Criteria).Replace(' ', '%');

            if (GroupBy == "Folder")
                return "tabTracks.Path LIKE '%" + Criteria + "%'";           
            return 
            "(tabAlbums.Album LIKE '%" + Criteria + "%'" +
            " OR tabArtists.Artist LIKE '%" + Criteria + "%'" +
            " OR tabTracks.Title LIKE '%" + Criteria + "%'" +
            " OR tabFolders.Path LIKE '%" + Criteria + "%'" +
            " OR tabGenres.Genre LIKE '%" + Criteria + "%')";
        }

        /// <summary>
        /// Paths after the first queue behind the running scan.
        /// </summary>
        private void Paths_ScanCollection(string[] Value)
        {
            foreach (string path in Value)
                AddFromPath(path);
        }

        /// <summary>
        /// Starts two independent workers that run at the same time. One adds files found under the
        /// scanned roots, the other removes rows for missing files, and each reloads the tree when
        /// it ends.
        /// </summary>
        public void RescanCollection()
        {
            BackgroundWorker ScanForNewFiles = new BackgroundWorker();
            ScanForNewFiles.WorkerReportsProgress = true;
            ScanForNewFiles.ProgressChanged += new ProgressChangedEventHandler(ScanForNewFiles_ProgressChanged);
            ScanForNewFiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ScanForNewFiles_RunWorkerCompleted);
            ScanForNewFiles.DoWork += new DoWorkEventHandler(ScanForNewFiles_DoWork);
            ScanForNewFiles.RunWorkerAsync();

            BackgroundWorker CheckForDeadFiles = new BackgroundWorker();
            CheckForDeadFiles.WorkerReportsProgress = true;
            CheckForDeadFiles.ProgressChanged += new ProgressChangedEventHandler(CheckForDeadFiles_ProgressChanged);
            CheckForDeadFiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CheckForDeadFiles_RunWorkerCompleted);
            CheckForDeadFiles.DoWork += new DoWorkEventHandler(CheckForDeadFiles_DoWork);
            CheckForDeadFiles.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on its own worker, started by RescanCollection. For each scanned folder it lists
        /// the folders below, puts every folder's ID into the Folders cache, and appends the
        /// folder's files to Files. It then adds each supported file that is neither cached nor
        /// stored, using the same tag and ID steps as Add_To_Collection_DoWork, and reports
        /// progress per file.
        /// </summary>
        private void ScanForNewFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker Worker = (BackgroundWorker)sender;

            Dictionary<string, int> Artists = new Dictionary<string, int>();
            Dictionary<string, int> Albums = new Dictionary<string, int>();
            Dictionary<KeyValuePair<int, int>, int> AlbumArtists = new Dictionary<KeyValuePair<int, int>, int>();
            Dictionary<string, int> Folders = new Dictionary<string, int>();
            Dictionary<string, int> Genres = new Dictionary<string, int>();

            string[] Files = new string[] { };

            // The roots are the scanned folders: the children of the Parent = 0 rows that hold
            // their parents.
            RecordSet Roots = new RecordSet("SELECT tabFolders.Path FROM tabFolders INNER JOIN (SELECT ID, Path FROM tabFolders tabFolders WHERE (Parent = 0)) rootfolders ON tabFolders.Parent = rootfolders.ID ORDER BY tabFolders.Path;");
            if (!Roots.EOF)
            {
                while (!Roots.EOF)
                {
                    FileUtil fileUtility = new FileUtil((string)Roots.FieldValue(0));
                    fileUtility.BuildFolderList();

                    foreach (DirectoryInfo di in fileUtility.FolderList)
                    {
                        int FolderID = 0;
                        // Every folder gets its ID here before any file is added, because AddTrack
                        // below looks up the file's folder in this cache.
                        if (!Folders.TryGetValue(di.FullName, out FolderID))
                        {
                            FolderID = GetFolderID(di.FullName);
                            Folders.Add(di.FullName, FolderID);
                        }
                    }

                    fileUtility.BuildFileList();
                    // Grows Files by copying: with 3 paths held and 5 new ones, Files becomes 8
                    // long, with the old 3 first.
                    string[] NewFiles = new string[Files.Length];
                    Files.CopyTo(NewFiles, 0);
                    Files = new string[fileUtility.FileList.Count + NewFiles.Length];
                    NewFiles.CopyTo(Files, 0);
                    fileUtility.FileList.CopyTo(Files, NewFiles.Length);                

                    Roots.MoveNext();
                }

                int i = 0;
                int FileCount = Files.Length;
                foreach (string file in Files)
                {
                    // The Database.Files check skips known files without a query. GetTrackID still
                    // catches rows added since the cache was built.
                    if (!Database.Files.ContainsKey(file) && this.FileSupported(file))
                    {
                        if (this.GetTrackID(file).Equals(0))
                        {
                            TagLibWrapper Tag = new TagLibWrapper(file);
                            // A file whose tags can't be read is left out, as a scan leaves it out.
                            if (!Tag.Error)
                            {
                                int ArtistID = 0;
                                if (!Artists.TryGetValue(Tag.Artist, out ArtistID))
                                {
                                    ArtistID = GetArtistID(Tag.Artist);
                                    Artists.Add(Tag.Artist, ArtistID);
                                }

                                int AlbumID = 0;
                                if (!Albums.TryGetValue(Tag.Album, out AlbumID))
                                {
                                    AlbumID = GetAlbumID(Tag.Album);
                                    Albums.Add(Tag.Album, AlbumID);
                                }

                                int ArtistAlbumID = 0;
                                if (!AlbumArtists.TryGetValue(new KeyValuePair<int, int>(ArtistID, AlbumID), out ArtistAlbumID))
                                {
                                    ArtistAlbumID = this.GetArtistAlbumID(ArtistID, AlbumID);
                                    AlbumArtists.Add(new KeyValuePair<int, int>(ArtistID, AlbumID), ArtistAlbumID);
                                }

                                int GenreID = 0;
                                if (!Genres.TryGetValue(Tag.Genre, out GenreID))
                                {
                                    GenreID = GetGenreID(Tag.Genre);
                                    Genres.Add(Tag.Genre, GenreID);
                                }

                                AddTrack(ArtistID, AlbumID, Tag.Title, Tag.Track, GenreID,
                                    Tag.Length, file, Folders[(new FileInfo(file)).DirectoryName]);
                            }
                        }
                    }

                    // Reported before i advances, so the last report is just under 100.
                    float percentDone = (float)i / FileCount * 100.0F;
                    Worker.ReportProgress((int)percentDone);
                    ++i;
                }
            }
        }

        private void ScanForNewFiles_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Status("Checking for new files", e.ProgressPercentage);
        }

        /// <summary>
        /// Recaches and reloads so the new files appear in the tree.
        /// </summary>
        private void ScanForNewFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Status("Checking for new files", -1);

            Database.CacheFiles();
            LoadCollection();
        }

        /// <summary>
        /// Setting the text raises TextChanged, which reloads the tree.
        /// </summary>
        public void Search(string Value)
        {
            textFilter.Text = Value;
        }

        /// <summary>
        /// Enter ('\r') sends every track whose artist, album or title contains the filter text to
        /// the AddTracksToPlaylist subscriber. The tracks are ordered by artist, album, track and
        /// path. Unlike GetSearchCriteria, spaces are not widened here.
        /// </summary>
        private void textFilter_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                this.AddTracksToPlaylist(
                    GetTracksFromQuery("SELECT tabTracks.Path FROM tabTracks" +
                        " INNER JOIN tabArtists ON tabTracks.Artist = tabArtists.ID" +
                        " INNER JOIN tabAlbums ON tabTracks.Album = tabAlbums.ID" +
                        " WHERE (tabArtists.Artist LIKE '%" + Database.SqlSafe(textFilter.Text) + "%')" +
                        " OR (tabAlbums.Album LIKE '%" + Database.SqlSafe(textFilter.Text) + "%')" +
                        " OR (tabTracks.Title LIKE '%" + Database.SqlSafe(textFilter.Text) + "%')" +
                        " ORDER BY tabArtists.Artist, tabAlbums.Album, tabTracks.Track, tabTracks.Path;"));
        }

        /// <summary>
        /// Each keystroke asks for a reload, and LoadCollection folds any loads asked for during a
        /// running one into a single one.
        /// </summary>
        private void textFilter_TextChanged(object sender, EventArgs e)
        {
            LoadCollection();
        }

        private void treeCollection_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (NodeSelected != null)
                NodeSelected();
        }

        /// <summary>
        /// Fills the node's children just before it opens.
        /// </summary>
        private void treeCollection_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            ExpandNode((CollectionNode)e.Node);
        }

        /// <summary>
        /// NodeClicked fires only when a node is selected and there is a subscriber.
        /// </summary>
        private void treeCollection_DoubleClick(object sender, EventArgs e)
        {
            if ((treeCollection.SelectedNode != null) && (NodeClicked != null))
                NodeClicked();
        }

        /// <summary>
        /// "FileDrop" is the Windows Forms format name for dropped files. Each dropped path is
        /// scanned, queuing behind any running scan.
        /// </summary>
        private void treeCollection_DragDrop(object sender, DragEventArgs e)
        {
            foreach (string format in e.Data.GetFormats())
            {
                if (format == "FileDrop")
                {
                    foreach (string dropped in (string[])e.Data.GetData(format))
                        AddFromPath(dropped);
                    break;
                }
            }
        }

        /// <summary>
        /// Only file drops get the Copy effect; other data leaves the effect unset.
        /// </summary>
        private void treeCollection_DragEnter(object sender, DragEventArgs e)
        {
            foreach (string format in e.Data.GetFormats())
            {
                if (format == "FileDrop")
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// The drag carries only the string "Collection". The dragged node is selected first, so
        /// GetCriteria() reads it as the node being dragged.
        /// </summary>
        private void treeCollection_ItemDrag(object sender, ItemDragEventArgs e)
        {
            treeCollection.SelectedNode = (TreeNode)e.Item;
            treeCollection.DoDragDrop("Collection", DragDropEffects.Copy);
        }

        /// <summary>
        /// A right click doesn't select a node by itself, so it is selected here for actions that
        /// read the selected node.
        /// </summary>
        private void treeCollection_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                treeCollection.SelectedNode = e.Node;
        }     
    }
}
