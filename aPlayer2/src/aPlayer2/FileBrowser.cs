using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace aPlayer2 {
    /// <summary>
    /// This ListView shows the drive list when currentDirectory is null, and otherwise the folder's
    /// subfolders and supported files. It remembers the selection and scroll position of each
    /// folder it has left.
    /// </summary>
    public class FileBrowser : ListView {
        
        // Instance Fields
        private struct FileBrowserView
        {
            public int ViewPosition;
            public int Selection;
        }
        // A dictionary of the previously visited directories
        private Dictionary<string, FileBrowserView> browserViews;
        /// <summary>
        /// Null means the drive list is shown.
        /// </summary>
        public DirectoryInfo currentDirectory;
        /// <summary>
        /// This records which column layout is set, so columns are rebuilt only when switching
        /// between drives and folders.
        /// </summary>
        private string currentView;

        // Events
        public event Action<string> AddTrack;
        /// <summary>
        /// Arguments are message and percent, and -1 means scanning finished. Both events are
        /// raised with Invoke directly, so a handler must be attached first.
        /// </summary>
        public event Action<string, int> Status;

        // Constructor
        public FileBrowser() {
            this.FullRowSelect = true;
            this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.HideSelection = false;
            this.MultiSelect = false;
            this.Name = "listFiles";
            this.TabIndex = 0;
            this.UseCompatibleStateImageBehavior = false;
            this.View = View.Details;
            this.Dock = DockStyle.Fill;

            browserViews = new Dictionary<string, FileBrowserView>();

            // A saved path that no longer exists, or an empty one, leaves currentDirectory null,
            // so browsing starts at the drive list.
            LoadSettings();
        }

        // Destructor
        ~FileBrowser() {
            browserViews = null;
        }


        public string GetSelected()
        {
            // Callers check that an item is selected first. At the drive list the item text is
            // already the drive root path.
            string selection = this.SelectedItems[0].Text;
            if (currentDirectory == null)
                return selection;
            else
                return currentDirectory.FullName + @"\" + selection;
        }

        public void LoadDirectory()
        {
            // Discard the current files and folders
            this.Items.Clear();

            // Check if we are at the root
            if (currentDirectory == null)
            {
                // Check if the headers were not already changed
                if (currentView != "Root")
                {
                    this.Columns.Clear();
                    this.Columns.Insert(0, "Drive", this.Width / 2, HorizontalAlignment.Left);
                    this.Columns.Insert(1, "Label", this.Width / 2, HorizontalAlignment.Left);
                    currentView = "Root";
                }

                // List all the logical drives on the computer
                System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.DoWork += EnumerateDrives_DoWork;
                worker.ProgressChanged += EnumerateDrives_ProgressChanged;
                worker.RunWorkerCompleted += EnumerateDrives_RunWorkerCompleted;

                worker.RunWorkerAsync();

            }
            else
            {
                // Otherwise, load the folder information

                // Check if we need to change the column header layout
                if (currentView != "Folder")
                {
                    this.Columns.Clear();
                    this.Columns.Insert(0, "Folder", this.Width, HorizontalAlignment.Center);
                    currentView = "Folder";
                }

                // Add the parent directory
                this.Items.Add("..");

                // On denied access, or a folder gone before it is listed, LoadSelection("..")
                // reloads the parent from scratch, and that clears any items already added.
                try
                {
                    // Add the directories
                    foreach (DirectoryInfo folder in currentDirectory.GetDirectories())
                        this.Items.Add(folder.Name);

                    // Add the supported files
                    foreach (FileInfo file in currentDirectory.GetFiles())
                        if (Supported(file.Name))
                            this.Items.Add(file.Name);
                }
                catch (UnauthorizedAccessException)
                {
                    // If there is no permission to load the current directory, redirect to the parent folder
                    LoadSelection("..");
                }
                catch (IOException)
                {
                    LoadSelection("..");
                }
            }
        }
        public void LoadSelection(string srcFolder)
        {
            if (srcFolder == "..")
            {
                // Going up clears the saved path, so the next start opens at the drive list.
                aPlayer2.Properties.Settings.Default.BrowserPath = string.Empty;
                try {
                    // The Parent of a drive root is null, which leads back to the drive list.
                    currentDirectory = currentDirectory.Parent;
                }
                catch (System.Security.SecurityException) {
                    currentDirectory = null;
                }
            }
            else
            {
                aPlayer2.Properties.Settings.Default.BrowserPath = srcFolder;
                if (currentDirectory == null)
                    currentDirectory = new DirectoryInfo(srcFolder);
                else
                {
                    // Dictionary.Add throws on a duplicate key, so an older view of this folder is
                    // removed first.
                    if (browserViews.ContainsKey(currentDirectory.FullName))
                        browserViews.Remove(currentDirectory.FullName);

                    FileBrowserView currentView;

                    // The selection and top item of the folder being left are stored under its
                    // full path.
                    currentView.Selection = this.SelectedItems[0].Index;
                    currentView.ViewPosition = this.TopItem.Index;

                    browserViews.Add(currentDirectory.FullName, currentView);

                    // The named folder is entered and its full path saved. A folder gone since it was
                    // listed fails to list, which leads back up.
                    currentDirectory = new DirectoryInfo(Path.Combine(currentDirectory.FullName, srcFolder));
                    aPlayer2.Properties.Settings.Default.BrowserPath = currentDirectory.FullName;
                }
            }
            LoadDirectory();
            // Restoring happens only for folders, because drive items arrive asynchronously. A
            // folder that lost rows since gets its last row instead of a stored index past it.
            if (currentDirectory != null)
                if (browserViews.ContainsKey(currentDirectory.FullName))
                {
                    // Retrieve the last view and restore settings
                    FileBrowserView lastView; // Last position of the current directory
                    if (browserViews.TryGetValue(currentDirectory.FullName, out lastView))
                    {
                        this.Items[Math.Min(lastView.Selection, this.Items.Count - 1)].Selected = true;
                        this.TopItem = this.Items[Math.Min(lastView.ViewPosition, this.Items.Count - 1)];
                    }
                }
        }
        public void LoadSettings()
        {
            string folderPath = aPlayer2.Properties.Settings.Default.BrowserPath;
            if (Directory.Exists(folderPath))
                currentDirectory = new DirectoryInfo(folderPath);
        }

        // Methods
        private delegate void AddToBrowser(ListViewItem[] Items);
        private void EnumerateDrives_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            List<ListViewItem> resultList = new List<ListViewItem>();
            // Enumerate, and report the progress
            DriveInfo[] drives = DriveInfo.GetDrives();
            int i = 0, length = drives.Length;
            foreach (DriveInfo drive in drives)
            {
                if (drive.IsReady)
                {
                    string[] row = { drive.RootDirectory.FullName, drive.VolumeLabel };
                    resultList.Add(new ListViewItem(row));
                }

                // With 4 drives this reports 0, 25, 50 and 75. 100 is never sent, and completion
                // reports -1 instead.
                double progressValue = (double)i / (double)length * 100d;

                // Report the progress
                worker.ReportProgress((int)progressValue);
                i++;
            }
            // Items are added on the UI thread through BeginInvoke, all in one AddRange call.
            this.BeginInvoke(new AddToBrowser(this.Items.AddRange), new object[] { resultList.ToArray() });
        }
        private void EnumerateDrives_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            Status.Invoke("Scanning drives", e.ProgressPercentage);
        }
        private void EnumerateDrives_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            Status.Invoke("Scanning drives", -1);
        }
        /// <summary>
        /// Searches for supported file types
        /// </summary>
        /// <param name="srcFile">The source file to check</param>
        /// <returns>A bool value indicating whether the file is supported</returns>
        public static bool Supported(string srcFile)
        {
            // Extensions are matched case-insensitively by lowercasing the name first.
            srcFile = srcFile.ToLower();
            if (!srcFile.EndsWith(".mp3") && !srcFile.EndsWith(".ogg") && !srcFile.EndsWith(".wma") &&
                                    !srcFile.EndsWith(".m4a") && !srcFile.EndsWith(".flac") && !srcFile.EndsWith(".wav") && !srcFile.EndsWith(".wave"))
                return false;
            return true;
        }
        protected override void OnDoubleClick(EventArgs e)
        {
            try
            {
                string Selection = this.SelectedItems[0].Text;
                // At the drive list every item navigates. In a folder, supported files go to the
                // playlist by full path, and anything else is entered as a folder.
                if (currentDirectory != null && Supported(Selection))
                    AddTrack.Invoke(currentDirectory.GetFiles(Selection)[0].FullName);
                else
                    LoadSelection(Selection);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Select the first item, then try again
                if (this.Items.Count > 0)
                {
                    // With nothing selected, SelectedItems[0] threw. Selecting item 0 makes the
                    // retry succeed, and an empty list does nothing.
                    this.Items[0].Selected = true;
                    this.OnDoubleClick(e);
                }
            }
        }
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            // Start dragging the whole FileBrowser object
            this.DoDragDrop("FileBrowser", DragDropEffects.Copy);
        }
    }
}
