/*
 * Builds the main window of a music player and routes every playback command through it. Menu
 * clicks, media keys, the player window and child panels all call PlayTrack, PlayNextTrack or
 * PlayLastTrack. PlayTrack records the track's list as ActivePlaylist, fills CurrentTrackInfo and
 * queues the file in FmodSystem, whose QueuedTrack and LoadedTrack events then start playback,
 * fill the track fields and trigger Last.fm submission. Side panels live in collapsableTabMain,
 * and playlists live in tabPlaylists through the static Playlists map, which leaves out the
 * optional collection view tab. A 100 ms timer caches the FMOD position and a 1 s timer turns it
 * into status text. Every status update, from any source, is marshalled to the UI thread and ends
 * in the three-argument UpdateStatus, which owns the status strip.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using FMOD;
using OpenPandora;
using Gma.UserActivityMonitor;

namespace aPlayer2
{
    /// <summary>
    /// Much of the form's state is static: panels, playlists, track timing and the player window
    /// can be read without a reference to the form instance.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// Held in a field for the form's lifetime, so the global keyboard hook that raises KeyUp
        /// stays referenced while the form exists.
        /// </summary>
        private GlobalEventProvider GlobalEvents;

        /// <summary>
        /// The FMOD, player window and color window events are subscribed with this type, and
        /// Invoke uses it to marshal parameterless calls onto the UI thread.
        /// </summary>
        public delegate void NoArgsHandler();

        #region Objects

        /// <summary>
        /// Null whenever the player window is closed. CreatePlayerWindow sets it,
        /// PlayerWindow_FormClosed clears it, and frmMain_FormClosing uses it to choose between
        /// hiding the form and closing it.
        /// </summary>
        public static frmPlayer PlayerWindow;

        /// <summary>
        /// Each side panel reference is null while its tab is closed, and frmMain_FormClosing saves
        /// each panel's visibility from that. Handlers such as Clear and Rescan use FilesCollection
        /// directly, so they need its tab open.
        /// </summary>
        public static FileCollection FilesCollection;
        public static FileBrowser FilesBrowser;
        public static ArtistBrowser ArtistsBrowser;
        /// <summary>
        /// The search panel also supplies the playlist title and query when a search result is
        /// dragged onto the playlist area.
        /// </summary>
        public static SearchCollection CollectionSearch;

        /// <summary>
        /// Maps each playlist tab to its PlayList. The collection view tab is never added, and that
        /// absence is how CurrentPlaylist and DeletePlaylist tell the two kinds of tab apart.
        /// CreatePlaylist adds entries and DeletePlaylist removes them.
        /// </summary>
        public static Dictionary<TabPage, PlayList> Playlists = 
        new Dictionary<TabPage, PlayList>();

        /// <summary>
        /// Shared image list filled in the constructor with bitmaps keyed by name, with Transparent
        /// as the key color.
        /// </summary>
        public static ImageList Images;

        /// <summary>
        /// Null while the collection view tab is closed. Handlers compare CurrentPlaylist with this
        /// field to detect the view. When no tab is selected and the view is closed, both are null,
        /// so the comparison also matches then.
        /// </summary>
        private CollectionView CollectionView;

        /// <summary>
        /// Created lazily by SubmitTrack and reset to null by UpdateLastfmStatus, so changed
        /// credentials are used from the next submitted track.
        /// </summary>
        private Audioscrobbler audioscrobbler;

        #endregion Objects

        #region Variables

        /// <summary>
        /// Backing field of ActivePlaylist, the list that next, previous and play act on. It can
        /// differ from the visible tab. Null makes the getter resolve it again from the selected
        /// tab.
        /// </summary>
        public static PlayList _ActivePlaylist;

        /// <summary>
        /// Length of the loaded track in milliseconds, set in Fmod_LoadedTrackSafe. The seek bar,
        /// the remaining time and the scrobble length in seconds are all derived from it.
        /// </summary>
        public static int CurrentTrackLength = 0;
        /// <summary>
        /// Position in milliseconds, copied from FMOD every 100 ms by MainTimer_Tick.
        /// TrackTimer_Tick reads this cached value instead of querying FMOD.
        /// </summary>
        public static int CurrentTrackPosition = 0;

        /// <summary>
        /// Status line pieces: the text joins entries 1, 2 and 3 of CurrentTrackInfo, the time is
        /// mm:ss from TrackTimer_Tick, and the bit rate comes from FMOD on load.
        /// </summary>
        public static string CurrentTrackText = "Stopped";
        public static string CurrentTrackTime = "00:00";
        public static int CurrentTrackBitRate = 0;

        /// <summary>
        /// Detail array returned by PlayList.FileInfo for the playing track. Entries 1, 2 and 3
        /// feed the status text and the scrobble, so it must hold at least four entries.
        /// </summary>
        public static string[] CurrentTrackInfo;

        /// <summary>
        /// Three slots, all rebuilt by UpdateLastfmStatus: user name, password from settings, and
        /// the password hash that SubmitTrack computes on first use.
        /// </summary>
        private string[] LastFM;

        /// <summary>
        /// Status strip entries keyed by process name. Each value holds the ToolStripLabel at index
        /// 0 and the ToolStripProgressBar at index 1, and UpdateStatus casts them back in that
        /// order.
        /// </summary>
        private Dictionary<string, object[]> Processes = new Dictionary<string, object[]>();

        /// <summary>
        /// True while a timed message fills the status strip. UpdateStatusMessage sets it, and
        /// UnpauseTimer_Elapsed clears it on a timer thread.
        /// </summary>
        private bool StatusPaused;

        #endregion Variables

        /// <summary>
        /// Static event raised by CreatePlaylist with each new playlist, after its tab has been
        /// added and, if requested, selected.
        /// </summary>
        public static event Action<PlayList> CreatedPlaylist;

        /// <summary>
        /// Can be called from any thread; it re-invokes itself on the UI thread. Exceptions are
        /// swallowed, so a bad path gives no feedback.
        /// </summary>
        public void OpenFiles(string[] Files)
        {
            try
            {
                PlayList CurrentPlaylist;

                // From another thread, the method re-enters itself through Invoke, which waits for
                // the UI thread, and the outer call then returns without doing the work twice.
                if (InvokeRequired)
                {
                    Invoke(new Action<string[]>(OpenFiles), new object[] { Files });
                    return;
                }

                // Files go to the active playlist, which may differ from the visible tab. The
                // ActivePlaylist getter creates "Default" if no playlist exists yet.
                CurrentPlaylist = ActivePlaylist;

                foreach (string File in Files)
                {
                    CurrentPlaylist.AddFromPath(File);
                }

                // Columns are resized once after every file has been added, not once per file.
                AutoSizeColumns(CurrentPlaylist);

                // Starts playback at the position given by the number of files passed in; PlayList
                // decides what that index means.
                CurrentPlaylist.PlayFromIndex(Files.Length);
            }
            catch (Exception)
            {
            }
        }

        #region Form Initialization

        /// <summary>
        /// Startup order matters. FMOD is initialised and its events are hooked before any setting
        /// can enable an effect, so the matching menu check marks are updated by the *Loaded
        /// events.
        /// </summary>
        public frmMain()
        {
            // FMOD is initialised before the designer controls are built and before any of its
            // events are hooked below.
            FmodSystem.Init();

            InitializeComponent();

            // Together these form the play sequence: PlayTrack queues a file, QueuedTrack starts
            // it and pre-decodes the next one, and LoadedTrack fills the length, bit rate and
            // status text.
            FmodSystem.LoadedTrack += new NoArgsHandler(Fmod_LoadedTrack);
            FmodSystem.QueuedTrack += new NoArgsHandler(FmodSystem_QueuedTrack);
            // A finished track advances the active playlist in the same way as the Next button and
            // the media key.
            FmodSystem.EndOfTrack += new NoArgsHandler(PlayNextTrack);
            FmodSystem.VolumeChanged += new NoArgsHandler(FmodSystem_VolumeChanged);
            FmodSystem.PausedTrack += new NoArgsHandler(FmodSystem_PausedTrack);
            FmodSystem.StoppedTrack += new NoArgsHandler(FmodSystem_StoppedTrack);
            FmodSystem.NormalizeLoaded += new NoArgsHandler(FmodSystem_NormalizeLoaded);
            FmodSystem.FiltersLoaded += new NoArgsHandler(FmodSystem_FiltersLoaded);
            FmodSystem.CrossfadeLoaded += new NoArgsHandler(FmodSystem_CrossfadeLoaded);
            FmodSystem.EqualizerLoaded += new NoArgsHandler(FmodSystem_EqualizerLoaded);
            FmodSystem.ReverbLoaded += new NoArgsHandler(FmodSystem_ReverbLoaded);
            // FMOD reports through the two-argument form, so each of its messages appears under
            // its own process name on the strip.
            FmodSystem.Status += new Action<string, int>(UpdateStatus);

            // Assigning the volume to itself raises VolumeChanged, which syncs the volume slider
            // with the FMOD value at startup.
            FmodSystem.Volume = FmodSystem.Volume;

            // Each resource bitmap is turned into a new Image through its GDI handle and stored
            // under a file-style key.
            Images = new ImageList();
            Images.TransparentColor = Color.Transparent;
            Images.Images.Add("Play.bmp", Image.FromHbitmap(Properties.Resources.Play.GetHbitmap()));
            Images.Images.Add("Pause.bmp", Image.FromHbitmap(Properties.Resources.Pause.GetHbitmap()));
            Images.Images.Add("Stop.bmp", Image.FromHbitmap(Properties.Resources.Stop.GetHbitmap()));

            // The database must be open before any control that reads it is created: the
            // collection tree, the playlists and the collection view.
            Database.DbPath = Application.UserAppDataPath;
            Database.Open();

            // Forces the window handle to exist before the panels are created. Invoke and
            // InvokeRequired in the status and FMOD handlers need a handle, and the form is not
            // shown yet.
            CreateHandle();

            // Each side panel is restored from its saved visibility flag. frmMain_FormClosing
            // writes these flags back from whether each panel reference is null.
            if (Properties.Settings.Default.CollectionVisible)
            {
                CreateCollectionTree(true);
            }

            if (Properties.Settings.Default.ArtistBrowserVisible)
            {
                CreateArtistBrowser(true);
            }

            if (Properties.Settings.Default.BrowserVisible)
            {
                CreateFileBrowser(true);
            }

            if (Properties.Settings.Default.CrossfadeEnabled)
            {
                // Crossfade is a toggle, so this relies on FmodSystem starting with crossfade off;
                // the click handler flips it to on.
                crossfadeToolStripMenuItem_Click(this, new EventArgs());
            }

            // With the player window open, closing the main form later only hides it, because
            // frmMain_FormClosing checks PlayerWindow.
            if (Properties.Settings.Default.PlayerVisible)
            {
                CreatePlayerWindow(true);
            }

            if (Properties.Settings.Default.SearchVisible)
            {
                CreateCollectionSearch(true);
            }

            // These effects are only ever switched on here. A false flag leaves the effect in
            // whatever state FmodSystem starts with.
            if (Properties.Settings.Default.ReverbEnabled)
            {
                FmodSystem.EnableReverb(true);
            }

            if (Properties.Settings.Default.NormalizeEnabled)
            {
                FmodSystem.EnableNormalize(true);
            }

            if (Properties.Settings.Default.FiltersEnabled)
            {
                FmodSystem.EnableFilters(true);
            }

            if (Properties.Settings.Default.EqualizerEnabled)
            {
                FmodSystem.EnableEqualizer(true);
            }

            // Playlists load before the collection view is created, so the view's tab comes after
            // the saved playlists.
            LoadPlaylists();
            // Restores the bottom control panel. frmMain_FormClosing saves this flag as the
            // inverse of Panel2Collapsed.
            ShowPanel(Properties.Settings.Default.PanelVisible);

            // CreateCollectionView also creates the collection tree if it is not already present.
            if (Properties.Settings.Default.CollectionViewEnabled)
            {
                CreateCollectionView(true);
            }
            
            // Reselects the Collection page, because each AddPage call above may have changed the
            // selected page. Selecting the page already shown would collapse the panel, and a
            // hidden Collection page has nothing to select.
            if (FilesCollection != null && collapsableTabMain.CurrentPage() != collapsableTabMain.GetPage("Collection"))
            {
                collapsableTabMain.SelectPage(collapsableTabMain.GetPage("Collection"));
            }

            // Credentials and the Last.fm menu check are loaded before the timers start and before
            // any track can load and try to submit.
            UpdateLastfmStatus();

            // The 100 ms timer drives FmodSystem.Update and the cached position; the 1 s timer
            // redraws the time and status text from those cached values.
            System.Windows.Forms.Timer MainTimer = new System.Windows.Forms.Timer();
            MainTimer.Interval = 100;
            MainTimer.Tick += new EventHandler(MainTimer_Tick);
            MainTimer.Start();

            System.Windows.Forms.Timer TrackTimer = new System.Windows.Forms.Timer();
            TrackTimer.Interval = 1000;
            TrackTimer.Tick += new EventHandler(TrackTimer_Tick);
            TrackTimer.Start();

            // Global keyboard hook, so media keys work even when the player does not have focus.
            GlobalEvents = new GlobalEventProvider();
            GlobalEvents.KeyUp += new KeyEventHandler(GlobalEvents_KeyUp);
        }

        #endregion Form Initialization

        /// <summary>
        /// Handled media keys are marked as suppressed. The default case clears the flag, so every
        /// other key passes through to other applications.
        /// </summary>
        private void GlobalEvents_KeyUp(object sender, KeyEventArgs e)
        {
            e.SuppressKeyPress = true;

            switch (e.KeyCode)
            {
                case Keys.MediaStop:
                    StopTrack();
                    break;
                case Keys.MediaPreviousTrack:
                    PlayLastTrack();
                    break;
                case Keys.MediaPlayPause:
                    // Unlike the Play button, the key starts CurrentPlaylist, the selected tab,
                    // instead of ActivePlaylist. PlayTrack ignores a null current track.
                    if (FmodSystem.IsPlaying)
                    {
                        FmodSystem.Pause = !FmodSystem.Pause;
                    }
                    else
                    {
                        PlayTrack(CurrentPlaylist.CurrentTrack);
                    }
                    break;
                case Keys.MediaNextTrack:
                    PlayNextTrack();
                    break;
                case Keys.VolumeMute:
                    FmodSystem.Mute = !FmodSystem.Mute;
                    break;
                // Volume steps by 0.1 on a 0 to 1 scale, the same scale the slider maps to 0 to
                // 100.
                case Keys.VolumeUp:
                    FmodSystem.Volume += 0.1f;
                    break;
                case Keys.VolumeDown:
                    FmodSystem.Volume -= 0.1f;
                    break;
                default:
                    e.SuppressKeyPress = false;
                    break;
            }
        }

        /// <summary>
        /// Called by the FMOD layer once a queued track is ready. It starts playback and then, for
        /// .m4a and .aac files, pre-decodes the next playlist entry on a background thread so the
        /// switch to it does not wait on decoding.
        /// </summary>
        private void FmodSystem_QueuedTrack()
        {
            // FMOD callbacks may come from a non-UI thread, and the playlist is a control, so the
            // work is sent to the UI thread.
            if (InvokeRequired)
            {
                Invoke(new NoArgsHandler(FmodSystem_QueuedTrack));
                return;
            }

            // Playback starts first. The lookahead below only prepares the following file on
            // another thread.
            FmodSystem.PlayTrack();

            // NextTrack is read here only to find the upcoming file name. Whether it also moves
            // the playlist cursor depends on PlayList. A playlist emptied meanwhile has none.
            string NextPath = ActivePlaylist.NextTrack()?.FileName;

            // LastDecode holds the last file sent to DecodeTrack, which keeps the same file from
            // being decoded twice.
            if (NextPath != null && NextPath != FmodSystem.LastDecode)
            {
                // The extension check is case-sensitive, so ".M4A" is not pre-decoded.
                if (NextPath.EndsWith(".m4a") || NextPath.EndsWith(".aac"))
                {
                    // Each pre-decode gets a new thread. DecodeTrack receives the path as its
                    // object argument.
                    Thread DecodeThread =
                        new Thread(new ParameterizedThreadStart(FmodSystem.DecodeTrack));
                    DecodeThread.Start(NextPath);
                }
            }
        }

        /// <summary>
        /// Toggles the panel: it is created when the reference is null and removed otherwise. The
        /// other panel and window menu items follow the same pattern.
        /// </summary>
        private void artistBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateArtistBrowser(ArtistsBrowser == null);
        }

        /// <summary>
        /// Searching needs the collection tree, so it is created on demand before the search runs,
        /// and its page is then brought forward.
        /// </summary>
        private void ArtistsBrowser_SearchForArtist(string Value)
        {
            if (FilesCollection == null)
            {
                CreateCollectionTree(true);
            }

            FilesCollection.Search(Value);
            collapsableTabMain.SelectPage(collapsableTabMain.GetPage("Collection"));
        }

        public static void AutoSizeColumns(ListView List)
        {
            // Mono sizes a -1 column of a virtual list from its first row, and with no row it
            // enumerates Items, which a virtual list refuses: an empty one keeps its widths.
            if (List.VirtualMode && List.VirtualListSize == 0)
            {
                return;
            }

            foreach (ColumnHeader Column in List.Columns)
            {
                // A width of -1 makes WinForms size each column to its widest item.
                Column.Width = -1;
            }
        }

        private void BrowserAddToPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts only when the browser has a selection. GetSelected supplies the single path
            // that FilesBrowser_AddTrack receives.
            if (FilesBrowser.SelectedItems.Count > 0)
            {
                FilesBrowser_AddTrack(FilesBrowser.GetSelected());
            }
        }

        private void FilesBrowser_AddTrack(string Path)
        {
            // The collection view cannot take tracks. A path sent while it is selected starts a
            // new playlist named after the path's last segment, which is the file name for a file.
            if (CurrentPlaylist == CollectionView)
            {
                CreatePlaylistFromListItem(Path);
            }
            else
            {
                CurrentPlaylist.AddFromPath(Path);
            }
        }

        private void BrowserCreatePlaylistToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (FilesBrowser.SelectedItems.Count > 0)
            {
                CreatePlaylistFromListItem(FilesBrowser.GetSelected());
            }
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            PlayNextTrack();
        }
        
        private void buttonPlay_Click(object sender, EventArgs e)
        {
            // While a track is loaded, Play toggles pause. Otherwise PlayerWindow_Play starts the
            // active playlist's current track.
            if(FmodSystem.IsPlaying)
            {
                FmodSystem.Pause = !FmodSystem.Pause;
            }
            else
            {
                PlayerWindow_Play();
            }
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            PlayLastTrack();
        }

        private void buttonRandom_Click(object sender, EventArgs e)
        {
            // Picks from the active playlist, not the visible tab. If GetRandomTrack returns null,
            // PlayTrack does nothing.
            PlayTrack(ActivePlaylist.GetRandomTrack());
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            StopTrack();
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Goes through the collection tree panel, so FilesCollection must be non-null when
            // this menu item is used.
            FilesCollection.ClearCollection();
        }

        private void clearToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Clears whatever the selected tab holds. With the collection view selected, this
            // calls Clear on the view.
            CurrentPlaylist.Clear();
        }

        /// <summary>
        /// When the side tab strip collapses, the splitter is fixed at 20 pixels and the old
        /// distance is kept in Panel1.Tag. Expanding reads the Tag back, so it depends on a
        /// collapse having happened first.
        /// </summary>
        private void collapsableTabMain_CollapseChanged(bool Collapsed)
        {
            splitContainerMain.IsSplitterFixed = Collapsed;

            if (Collapsed)
            {
                splitContainerMain.Panel1.Tag = splitContainerMain.SplitterDistance;
                splitContainerMain.SplitterDistance = 20;
            }
            else
            {
                splitContainerMain.SplitterDistance = (int)splitContainerMain.Panel1.Tag;
            }
        }

        private void CollectionAddToPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs a selected node. The tracks go to the selected tab, or to a new playlist named
            // after the node when the collection view is shown.
            if (FilesCollection.treeCollection.SelectedNode != null)
            {
                if (CurrentPlaylist == CollectionView)
                {
                    CreatePlaylistFromNode(FilesCollection.treeCollection.SelectedNode);
                }
                else
                {
                    FilesCollection.AddToPlaylist(CurrentPlaylist, FilesCollection.treeCollection.SelectedNode);
                }
            }
        }

        private void CollectionCreatePlaylisttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CreatePlaylistFromNode returns early on a null node, so this handler has no check of
            // its own.
            CreatePlaylistFromNode(FilesCollection.treeCollection.SelectedNode);
        }

        private void CollectionPaths_ScanCollection(string[] Value)
        {
            // Each path from the paths window is scanned into the collection in turn. This needs
            // the collection tree open.
            foreach (string Path in Value)
            {
                FilesCollection.AddFromPath(Path);
            }
        }

        private void CollectionSearch_AddToPlaylist(string Query)
        {
            // The local copy shadows the property. When the collection view is selected, it is
            // replaced with a new, selected playlist titled from the search panel.
            PlayList CurrentPlaylist = this.CurrentPlaylist;

            if (CurrentPlaylist == CollectionView)
            {
                CurrentPlaylist = CreatePlaylist(CollectionSearch.GetTitle(), true);
            }

            // The search text goes unchanged to FileCollection as selection criteria.
            CurrentPlaylist.AddTracksFromList(FileCollection.GetTracksFromCriteria(Query));
        }

        private void collectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateCollectionTree(FilesCollection == null);
        }

        private void collectionViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateCollectionView(CollectionView == null);
        }

        private void colorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens a new color window on each click. Its ColorChanged event reapplies the saved
            // colors.
            frmColorSelect ColorWindow = new frmColorSelect();
            ColorWindow.ColorChanged += new NoArgsHandler(ColorWindow_ColorChanged);
            ColorWindow.Visible = true;
            ColorWindow.BringToFront();
        }

        private void ColorWindow_ColorChanged()
        {
            // Colors are read back from settings, so the window must have stored them before
            // raising ColorChanged. The player window is updated only while it exists.
            fmodVisualization.BackColor = Properties.Settings.Default.BackColor;
            fmodVisualization.ForeColor = Properties.Settings.Default.ForeColor;

            if (PlayerWindow != null)
            {
                PlayerWindow.BackColor = Properties.Settings.Default.BackColor;
                PlayerWindow.ForeColor = Properties.Settings.Default.ForeColor;
                PlayerWindow.Invalidate();
            }
        }

        /// <summary>
        /// Right-clicking a tab header selects it first, so the menu's check marks and actions
        /// apply to the clicked playlist.
        /// </summary>
        private void contextMenuStripPlaylists_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ActivatePlaylist(Control.MousePosition);
            followCursorToolStripMenuItem1.Checked = CurrentPlaylist.FollowCursor;
            randomToolStripMenuItem1.Checked = CurrentPlaylist.Shuffle;
            showGroupsToolStripMenuItem1.Checked = CurrentPlaylist.ShowGroups;
        }

        /// <summary>
        /// The Create methods below share one pattern. The menu check mirrors the state, Create
        /// adds a page with its control, and removal disposes the control and nulls the static only
        /// if RemovePage reports the page was there.
        /// </summary>
        private void CreateArtistBrowser(bool Create)
        {
            // The check mark follows the request even when removal finds no page to remove.
            artistBrowserToolStripMenuItem.Checked = Create;

            if (Create)
            {
                // A new control on each create. The previous one was disposed when its page was
                // removed.
                ArtistsBrowser = new ArtistBrowser();
                ArtistsBrowser.Status += new Action<string, int>(UpdateStatus);
                ArtistsBrowser.SearchForArtist += new Action<string>(ArtistsBrowser_SearchForArtist);
                collapsableTabMain.AddPage("Artist Browser").Controls.Add(ArtistsBrowser);
                ArtistsBrowser.Update();
            }
            else
            {
                if (collapsableTabMain.RemovePage("Artist Browser"))
                {
                    ArtistsBrowser.Dispose();
                    ArtistsBrowser = null;
                }
            }
        }

        private void CreateBlankPlaylist()
        {
            // Playlists.Count leaves out the collection view tab. With two playlists and the view
            // open this gives "Playlist 2", the same name CreatePlaylist's tab-count default would
            // give with only the view tab.
            CreatePlaylist("Playlist " + Playlists.Count, true);
        }

        private void CreateCollectionSearch(bool Create)
        {
            searchToolStripMenuItem.Checked = Create;

            if (Create)
            {
                CollectionSearch = new SearchCollection();
                CollectionSearch.AddToPlaylist += new SearchCollection.AddToPlaylistHandler(CollectionSearch_AddToPlaylist);
                CollectionSearch.Dock = DockStyle.Fill;
                collapsableTabMain.AddPage("Search").Controls.Add(CollectionSearch);
            }
            else
            {
                if (collapsableTabMain.RemovePage("Search"))
                {
                    CollectionSearch.AddToPlaylist -= new SearchCollection.AddToPlaylistHandler(CollectionSearch_AddToPlaylist);
                    CollectionSearch.Dispose();
                    CollectionSearch = null;
                }
            }
        }

        /// <summary>
        /// Application.DoEvents lets the new page paint before LoadCollection runs, which may take
        /// a while on a large collection.
        /// </summary>
        private void CreateCollectionTree(bool Create)
        {
            collectionToolStripMenuItem.Checked = Create;

            if (Create)
            {
                // The context menu is set on the inner tree control, so right-clicking a node
                // opens the collection tree menu.
                FilesCollection = new FileCollection();
                FilesCollection.treeCollection.ContextMenuStrip = contextMenuCollectionTree;
                FilesCollection.Status += new Action<string, int>(UpdateStatus);
                // NodeClicked adds matching tracks to the selected playlist. NodeSelected, hooked
                // by CreateCollectionView, refreshes the view.
                FilesCollection.NodeClicked += new NoArgsHandler(FilesCollection_NodeClicked);
                FilesCollection.AddTracksToPlaylist += new Action<FileCollection.CollectionTrack[]>(FilesCollection_AddTracksToPlaylist);
                FilesCollection.Dock = DockStyle.Fill;
                collapsableTabMain.AddPage("Collection").Controls.Add(FilesCollection);
                Application.DoEvents();
                FilesCollection.LoadCollection();
            }
            else
            {
                if (collapsableTabMain.RemovePage("Collection"))
                {
                    // Handlers are removed before disposal so a late event cannot reach this form
                    // through a disposed control.
                    FilesCollection.Status -= new Action<string, int>(UpdateStatus);
                    FilesCollection.NodeClicked -= new NoArgsHandler(FilesCollection_NodeClicked);
                    FilesCollection.AddTracksToPlaylist -= new Action<FileCollection.CollectionTrack[]>(FilesCollection_AddTracksToPlaylist);
                    FilesCollection.Dispose();
                    FilesCollection = null;
                }
            }
        }

        /// <summary>
        /// Tracks can't be added to the collection view itself, so when it is the current tab they
        /// go into a new playlist.
        /// </summary>
        private void FilesCollection_AddTracksToPlaylist(FileCollection.CollectionTrack[] Tracks)
        {
            if (CurrentPlaylist == CollectionView)
            {
                CreatePlaylistFromList(Tracks);
            }
            else
            {
                CurrentPlaylist.AddTracksFromList(Tracks);
            }
        }

        private void FilesCollection_NodeClicked()
        {
            // With the collection view selected, a click adds nothing. The view updates itself
            // through its NodeSelected handler instead.
            if(CurrentPlaylist != CollectionView)
            {
                // "All Music" with no filter gives no criteria: it adds every file, as the tree's
                // Add To Playlist does.
                string Criteria = FileCollection.GetCriteria();
                CurrentPlaylist.AddTracksFromList(Criteria == string.Empty ? Database.AllFiles() : FileCollection.GetTracksFromCriteria(Criteria));
            }
        }

        /// <summary>
        /// The collection view lives in tabPlaylists, not in the side tabs. It refreshes whenever a
        /// collection tree node is selected, so it needs FilesCollection to exist.
        /// </summary>
        private void CreateCollectionView(bool Create)
        {
            collectionViewToolStripMenuItem.Checked = Create;

            if (Create)
            {
                if (FilesCollection == null)
                {
                    CreateCollectionTree(true);
                }

                // The tab's Name lets the remove path look the tab up by key.
                TabPage CollectionViewPage = new TabPage("Collection");

                CollectionViewPage.Name = "tabCollectionView";
                CollectionView = new CollectionView();
                CollectionView.PlayTrack += new Action<PlayList.PlayListItem>(PlayTrack);
                CollectionView.Status += new Action<string, int>(UpdateStatus);
                // The handler is a delegate bound to this view instance. It has to be removed with
                // the same instance before the reference is dropped, which both remove paths do.
                FilesCollection.NodeSelected += new NoArgsHandler(CollectionView.Refresh);
                CollectionView.ContextMenuStrip = contextMenuCollectionView;

                CollectionViewPage.Controls.Add(CollectionView);
                tabPlaylists.TabPages.Add(CollectionViewPage);
                CollectionView.Refresh();
            }
            else
            {
                // The page is found by the Name key set on create. This path does not touch
                // Playlists, since the view is never stored there.
                tabPlaylists.TabPages.Remove(tabPlaylists.TabPages["tabCollectionView"]);
                CollectionView.PlayTrack -= new Action<PlayList.PlayListItem>(PlayTrack);
                CollectionView.Status -= new Action<string, int>(UpdateStatus);
                // The collection tree may have been closed first.
                if (FilesCollection != null) FilesCollection.NodeSelected -= new NoArgsHandler(CollectionView.Refresh);
                CollectionView = null;
            }
        }

        private void CreateFileBrowser(bool Create)
        {
            fileBrowserToolStripMenuItem.Checked = Create;

            if (Create)
            {
                FilesBrowser = new FileBrowser();
                FilesBrowser.Status += new Action<string, int>(UpdateStatus);
                FilesBrowser.AddTrack += new Action<string>(FilesBrowser_AddTrack);
                FilesBrowser.ContextMenuStrip = contextMenuFileBrowser;
                collapsableTabMain.AddPage("File Browser").Controls.Add(FilesBrowser);
                FilesBrowser.LoadDirectory();
            }
            else
            {
                if (collapsableTabMain.RemovePage("File Browser"))
                {
                    FilesBrowser.Dispose();
                    FilesBrowser = null;
                }
            }
        }

        private void CreatePlayerWindow(bool Create)
        {
            playerWindowToolStripMenuItem.Checked = Create;

            if (Create)
            {
                // Every handler hooked here is unhooked in PlayerWindow_FormClosed, which also
                // clears the static reference and the menu check.
                PlayerWindow = new frmPlayer();
                PlayerWindow.Play += new NoArgsHandler(PlayerWindow_Play);
                PlayerWindow.Stop += new NoArgsHandler(PlayerWindow_Stop);
                PlayerWindow.Previous += new NoArgsHandler(PlayerWindow_Previous);
                PlayerWindow.Next += new NoArgsHandler(PlayerWindow_Next);
                PlayerWindow.FormClosed += new FormClosedEventHandler(PlayerWindow_FormClosed);
                PlayerWindow.AddToPlaylist += new Action<string[]>(PlayerWindow_AddToPlaylist);
                PlayerWindow.Open += new NoArgsHandler(PlayerWindow_Open);
                PlayerWindow.Visible = true;
                PlayerWindow.BringToFront();
            }
            else
            {
                // Close raises FormClosed, and that handler disposes the window and sets
                // PlayerWindow to null, so nothing is cleared here.
                PlayerWindow.Close();
            }
        }

        /// <summary>
        /// The new tab is not selected. LoadPlaylists and the "Default" fallback use this overload.
        /// </summary>
        private PlayList CreatePlaylist(string Name)
        {
            return CreatePlaylist(Name, false);
        }

        /// <summary>
        /// An empty name becomes "Playlist N", where N is the current tab count, including the
        /// collection view tab. Page.Name is also the playlist name, so duplicate names give
        /// duplicate keys.
        /// </summary>
        private PlayList CreatePlaylist(string Name, bool Activate)
        {
            // Counted before the new page is added. With two tabs, an empty name gives "Playlist
            // 2".
            int Count = tabPlaylists.TabPages.Count;

            Name = Name == string.Empty ? "Playlist " + Count : Name;

            TabPage Page = new TabPage(Name);

            Page.Name = Name;
            Page.AllowDrop = true;

            PlayList CurrentPlaylist = new PlayList(Name);
            // New playlists take the last saved grouping preference, which the Show Groups item
            // updates.
            CurrentPlaylist.ShowGroups = Properties.Settings.Default.GroupPlaylists;
            // Every playlist shares one context menu. Its handlers act on CurrentPlaylist, the
            // selected tab.
            CurrentPlaylist.ContextMenuStrip = contextMenuPlaylist;
            CurrentPlaylist.Status += new Action<string, int>(UpdateStatus);
            CurrentPlaylist.PlayTrack += new Action<PlayList.PlayListItem>(PlayTrack);
            
            Page.Controls.Add(CurrentPlaylist);

            tabPlaylists.TabPages.Add(Page);
            // Playlists is keyed by TabPage. This map is what tells a real playlist apart from the
            // collection view tab in CurrentPlaylist and DeletePlaylist.
            Playlists.Add(Page, CurrentPlaylist);

            if (Activate)
            {
                tabPlaylists.SelectedTab = Page;
            }

            // CreatedPlaylist is raised after the tab is added and selected, so handlers see the
            // final state.
            if (CreatedPlaylist != null)
            {
                CreatedPlaylist(CurrentPlaylist);
            }
            
            return CurrentPlaylist;
        }

        private void createPlaylistFromAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Every item shown in the view goes into one new playlist. An empty view creates no
            // playlist.
            CreatePlaylistFromListItems(CollectionView.GetAllItems());
        }

        /// <summary>
        /// The new playlist is named from Details[1] of the first track; an empty array makes none.
        /// </summary>
        private void CreatePlaylistFromList(FileCollection.CollectionTrack[] Tracks)
        {
            if (Tracks.Length > 0)
            {
                CreatePlaylist(Tracks[0].Details[1], true).AddTracksFromList(Tracks);
            }
        }

        private void CreatePlaylistFromListItem(string Item)
        {
            // Named after the path's last segment, so a file gives its file name and a folder
            // gives its own name.
            CreatePlaylist(new DirectoryInfo(Item).Name, true).AddFromPath(Item);
            // TabPages.Add appends, so the last tab is always the new playlist. This repeats the
            // selection CreatePlaylist already made.
            tabPlaylists.SelectedTab = tabPlaylists.TabPages[tabPlaylists.TabCount - 1];
        }

        private void CreatePlaylistFromListItems(PlayList.PlayListItem[] Items)
        {
            if (Items.Length > 0)
            {
                // The name comes from the second column of the first item. The items are passed on
                // as they are, for the playlist to group.
                CreatePlaylist(Items[0].SubItems[1].Text, true).AddTracksFromItemListWithGrouping(Items);
            }
        }

        private void CreatePlaylistFromNode(TreeNode Node)
        {
            // With no node selected there is nothing to add, and no playlist is made.
            if (Node == null) return;
            FilesCollection.AddToPlaylist(CreatePlaylist(Node.Text, true), Node);
            tabPlaylists.SelectedTab = tabPlaylists.TabPages[tabPlaylists.TabCount - 1];
        }

        private void createPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses only the selected rows. With none selected, no playlist is created.
            CreatePlaylistFromListItems(CollectionView.GetSelectedItems());
        }

        private void crossfadeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles from FMOD's own flag. The menu check is set by FmodSystem_CrossfadeLoaded,
            // not here.
            FmodSystem.EnableCrossfade(!FmodSystem.CrossfadeEnabled);
        }

        private void DeletePlaylist()
        {
            // Removes the selected tab, whether it holds a playlist or the collection view.
            DeletePlaylist(tabPlaylists.SelectedTab);
        }

        /// <summary>
        /// A tab not in Playlists is treated as the collection view. If the view is already closed,
        /// nothing is removed.
        /// </summary>
        private void DeletePlaylist(TabPage Tab)
        {
            PlayList CurrentPlaylist;

            if (Playlists.ContainsKey(Tab))
            {
                CurrentPlaylist = Playlists[Tab];
                Playlists.Remove(Tab);
            }
            else if(CollectionView != null)
            {
                CurrentPlaylist = CollectionView;
                // The view's NodeSelected handler is detached here as well, in the same way as
                // CreateCollectionView's remove path.
                if (FilesCollection != null) FilesCollection.NodeSelected -= new NoArgsHandler(CollectionView.Refresh);
                CollectionView = null;
                // This path bypasses CreateCollectionView, so the menu check is cleared here to
                // match the closed view.
                collectionViewToolStripMenuItem.Checked = false;
            }
            else
            {
                return;
            }

            // Both kinds of tab had these two handlers hooked when created, so both are removed.
            CurrentPlaylist.Status -= new Action<string, int>(UpdateStatus);
            CurrentPlaylist.PlayTrack -= new Action<PlayList.PlayListItem>(PlayTrack);

            // If the deleted playlist was active, the active reference is cleared; the
            // ActivePlaylist getter then picks the selected tab again on next use.
            if (ActivePlaylist == CurrentPlaylist)
            {
                ActivePlaylist = null;
            }

            // The list control is disposed before its page leaves the tab control. For the
            // collection view, this frees the control the field no longer references.
            CurrentPlaylist.Dispose();
            tabPlaylists.TabPages.Remove(Tab);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer pattern: only the components container is disposed here, and child controls
            // are released through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void equalizerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click opens a new equalizer window. Unlike Crossfade and Volume Normalize, the
            // click does not switch the effect.
            frmEqualizer EqualizerWindow = new frmEqualizer();
            EqualizerWindow.Visible = true;
            EqualizerWindow.BringToFront();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the player window first sets PlayerWindow to null. When Application.Exit
            // then closes the main form, frmMain_FormClosing takes the full save path instead of
            // hiding.
            if (PlayerWindow != null)
            {
                CreatePlayerWindow(false);
            }

            Application.Exit();
        }

        private void fileBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateFileBrowser(FilesBrowser == null);
        }

        /// <summary>
        /// Always marshals to the UI thread, because the handler reads CurrentTrackInfo and touches
        /// controls.
        /// </summary>
        private void Fmod_LoadedTrack()
        {
            Invoke(new NoArgsHandler(Fmod_LoadedTrackSafe));
        }

        private void Fmod_LoadedTrackSafe()
        {
            // This is the caption FmodSystem_PausedTrack sets when not paused.
            // FmodSystem_StoppedTrack and a pause set the other one.
            buttonPlay.Caption = ";";
            // Length in milliseconds, cast to int. A 3:35 track gives 215000.
            CurrentTrackLength = (int)FmodSystem.GetLength(TIMEUNIT.MS);
            // Shown in the status line with a kbps suffix by TrackTimer_Tick.
            CurrentTrackBitRate = (int)FmodSystem.GetBitrate();
            // CurrentTrackInfo is filled by PlayTrack from ActivePlaylist.FileInfo before the
            // track is queued, so it belongs to the track that just loaded.
            CurrentTrackText = CurrentTrackInfo[1] + " × " + CurrentTrackInfo[2] + " × " + CurrentTrackInfo[3];

            // LastFM[0] is the user name; it is empty when scrobbling is disabled in settings.
            if (LastFM[0] != string.Empty)
            {
                SubmitTrack();
            }
        }

        private void FmodSystem_CrossfadeLoaded()
        {
            // Each *Loaded handler copies FMOD's actual effect state into its menu check, so the
            // checks follow what FMOD reports.
            crossfadeToolStripMenuItem.Checked = FmodSystem.CrossfadeEnabled;
        }

        private void FmodSystem_EqualizerLoaded()
        {
            equalizerToolStripMenuItem.Checked = FmodSystem.EqualizerEnabled;
        }

        private void FmodSystem_FiltersLoaded()
        {
            highLowPassToolStripMenuItem.Checked = FmodSystem.FiltersEnabled;
        }

        private void FmodSystem_NormalizeLoaded()
        {
            volumeNormalizeToolStripMenuItem.Checked = FmodSystem.NormalizeEnabled;
        }

        private void FmodSystem_PausedTrack()
        {
            // Paused shows the same caption as stopped, and resuming shows the one set on load.
            buttonPlay.Caption = FmodSystem.Pause ? "4" : ";";
        }

        private void FmodSystem_ReverbLoaded()
        {
            reverbToolStripMenuItem.Checked = FmodSystem.ReverbEnabled;
        }

        private void FmodSystem_StoppedTrack()
        {
            // Stop restores the caption the button is created with.
            buttonPlay.Caption = "4";
        }

        /// <summary>
        /// Reverse mapping of trackVolume_Scroll: 0.75 becomes 75.
        /// </summary>
        private void FmodSystem_VolumeChanged()
        {
            trackVolume.Position = (int)(FmodSystem.Volume * 100);
        }

        private void followCursorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the selected tab's playlist. The tab context menu first selects the tab
            // under the cursor.
            CurrentPlaylist.FollowCursor = !CurrentPlaylist.FollowCursor;
        }

        /// <summary>
        /// Runs after FormClosing has already saved the layout. It stores only the two flags that
        /// can change while the main form is hidden, then shuts FMOD down.
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            Properties.Settings.Default.CollectionViewEnabled = (CollectionView != null);
            Properties.Settings.Default.PlayerVisible = (PlayerWindow != null);

            Properties.Settings.Default.Save();

            // FMOD is shut down only after the settings have been saved.
            FmodSystem.FmodShutdown();
        }

        /// <summary>
        /// While the player window is open, closing the main form only hides it; the app keeps
        /// running until the player window closes. A real close saves the layout and every
        /// playlist.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (PlayerWindow != null)
            {
                e.Cancel = true;
                Visible = false;
                // False records that the main form was hidden, not closed.
                Properties.Settings.Default.MainVisible = false;
            }
            else
            {
                // Saved as the inverse of Panel2Collapsed. The constructor passes it to ShowPanel
                // at startup.
                Properties.Settings.Default.PanelVisible = !splitContainerPlaylist.Panel2Collapsed;
                Properties.Settings.Default.MainVisible = true;
                // InitializeComponent reads these four values back into Left, Top, Width and
                // Height at startup, with StartPosition set to Manual.
                Properties.Settings.Default.FormHeight = Height;
                Properties.Settings.Default.FormWidth = Width;
                Properties.Settings.Default.FormX = Left;
                Properties.Settings.Default.FormY = Top;
                Properties.Settings.Default.CollectionViewEnabled = CollectionView != null;
                Properties.Settings.Default.SearchVisible = CollectionSearch != null;
                Properties.Settings.Default.ArtistBrowserVisible = ArtistsBrowser != null;
                Properties.Settings.Default.BrowserVisible = FilesBrowser != null;
                Properties.Settings.Default.CollectionVisible = FilesCollection != null;
                // A collapsed panel saves the width it expands back to.
                Properties.Settings.Default.SplitterWidth = collapsableTabMain.Collapsed ? (int)splitContainerMain.Panel1.Tag : splitContainerMain.SplitterDistance;

                Properties.Settings.Default.Save();

                // The form is hidden before playlists are saved, so a slow save does not leave a
                // frozen window on screen.
                Visible = false;

                // Only tabs in Playlists are saved. The collection view is not stored there, so it
                // is never written as a playlist.
                foreach (PlayList P in Playlists.Values)
                {
                    P.SavePlaylist();
                }
            }
        }

        private void highLowPassToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click opens a new filters window. The click does not switch the effect.
            frmFilters FiltersWindow = new frmFilters();
            FiltersWindow.Visible = true;
            FiltersWindow.BringToFront();
        }

        /// <summary>
        /// Designer layout: a menu bar, side panels in splitContainerMain.Panel1, playlist tabs
        /// above a fixed bottom control panel, and a status strip. The bounds and splitter distance
        /// come from saved settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusStripMain = new System.Windows.Forms.StatusStrip();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.collectionToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pathsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rescanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playerWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collectionViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.effectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.crossfadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.equalizerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reverbToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.volumeNormalizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highLowPassToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastFMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playlistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.randomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.followCursorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PlayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuTabs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.collectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.artistBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripPlaylists = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.randomToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.followCursorToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.showGroupsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuPlaylist = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCrop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.openLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuCollectionView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createPlaylistFromAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.openFileLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuFileBrowser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.BrowserAddToPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BrowserCreatePlaylistToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuCollectionTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CollectionAddToPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CollectionCreatePlaylisttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.collapsableTabMain = new aPlayer2.CollapsableTab();
            this.splitContainerPlaylist = new System.Windows.Forms.SplitContainer();
            this.tabPlaylists = new System.Windows.Forms.TabControl();
            this.trackVolume = new aPlayer2.VolumeTrackBar();
            this.buttonRandom = new aPlayer2.CommandButton();
            this.textSearch = new System.Windows.Forms.TextBox();
            this.buttonPrevious = new aPlayer2.CommandButton();
            this.fmodVisualization = new aPlayer2.FmodVisualization();
            this.buttonStop = new aPlayer2.CommandButton();
            this.buttonNext = new aPlayer2.CommandButton();
            this.buttonPlay = new aPlayer2.CommandButton();
            this.menuStrip1.SuspendLayout();
            this.contextMenuTabs.SuspendLayout();
            this.contextMenuStripPlaylists.SuspendLayout();
            this.contextMenuPlaylist.SuspendLayout();
            this.contextMenuCollectionView.SuspendLayout();
            this.contextMenuFileBrowser.SuspendLayout();
            this.contextMenuCollectionTree.SuspendLayout();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.splitContainerPlaylist.Panel1.SuspendLayout();
            this.splitContainerPlaylist.Panel2.SuspendLayout();
            this.splitContainerPlaylist.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStripMain
            // 
            this.statusStripMain.Location = new System.Drawing.Point(0, 432);
            this.statusStripMain.Name = "statusStripMain";
            this.statusStripMain.Size = new System.Drawing.Size(739, 22);
            this.statusStripMain.TabIndex = 0;
            this.statusStripMain.Text = "statusStrip1";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.collectionToolStripMenuItem1,
            this.optionsToolStripMenuItem,
            this.playlistToolStripMenuItem,
            this.playbackToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(739, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // collectionToolStripMenuItem1
            // 
            this.collectionToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pathsToolStripMenuItem,
            this.rescanToolStripMenuItem,
            this.clearToolStripMenuItem});
            this.collectionToolStripMenuItem1.Name = "collectionToolStripMenuItem1";
            this.collectionToolStripMenuItem1.Size = new System.Drawing.Size(65, 20);
            this.collectionToolStripMenuItem1.Text = "Collection";
            // 
            // pathsToolStripMenuItem
            // 
            this.pathsToolStripMenuItem.Name = "pathsToolStripMenuItem";
            this.pathsToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.pathsToolStripMenuItem.Text = "Paths";
            this.pathsToolStripMenuItem.Click += new System.EventHandler(this.pathsToolStripMenuItem_Click);
            // 
            // rescanToolStripMenuItem
            // 
            this.rescanToolStripMenuItem.Name = "rescanToolStripMenuItem";
            this.rescanToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.rescanToolStripMenuItem.Text = "Rescan";
            this.rescanToolStripMenuItem.Click += new System.EventHandler(this.rescanToolStripMenuItem_Click);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playerWindowToolStripMenuItem,
            this.collectionViewToolStripMenuItem,
            this.showPanelToolStripMenuItem,
            this.effectsToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(55, 20);
            this.optionsToolStripMenuItem.Text = "Options";
            // 
            // playerWindowToolStripMenuItem
            // 
            this.playerWindowToolStripMenuItem.Name = "playerWindowToolStripMenuItem";
            this.playerWindowToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.playerWindowToolStripMenuItem.Text = "Player Window";
            this.playerWindowToolStripMenuItem.Click += new System.EventHandler(this.playerWindowToolStripMenuItem_Click);
            // 
            // collectionViewToolStripMenuItem
            // 
            this.collectionViewToolStripMenuItem.Name = "collectionViewToolStripMenuItem";
            this.collectionViewToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.collectionViewToolStripMenuItem.Text = "Collection View";
            this.collectionViewToolStripMenuItem.Click += new System.EventHandler(this.collectionViewToolStripMenuItem_Click);
            // 
            // showPanelToolStripMenuItem
            // 
            this.showPanelToolStripMenuItem.Name = "showPanelToolStripMenuItem";
            this.showPanelToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.showPanelToolStripMenuItem.Text = "Show Panel";
            this.showPanelToolStripMenuItem.Click += new System.EventHandler(this.showPanelToolStripMenuItem_Click);
            // 
            // effectsToolStripMenuItem
            // 
            this.effectsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.crossfadeToolStripMenuItem,
            this.equalizerToolStripMenuItem,
            this.reverbToolStripMenuItem,
            this.volumeNormalizeToolStripMenuItem,
            this.highLowPassToolStripMenuItem});
            this.effectsToolStripMenuItem.Name = "effectsToolStripMenuItem";
            this.effectsToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.effectsToolStripMenuItem.Text = "Effects";
            // 
            // crossfadeToolStripMenuItem
            // 
            this.crossfadeToolStripMenuItem.Name = "crossfadeToolStripMenuItem";
            this.crossfadeToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.crossfadeToolStripMenuItem.Text = "Crossfade";
            this.crossfadeToolStripMenuItem.Click += new System.EventHandler(this.crossfadeToolStripMenuItem_Click);
            // 
            // equalizerToolStripMenuItem
            // 
            this.equalizerToolStripMenuItem.Name = "equalizerToolStripMenuItem";
            this.equalizerToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.equalizerToolStripMenuItem.Text = "Equalizer";
            this.equalizerToolStripMenuItem.Click += new System.EventHandler(this.equalizerToolStripMenuItem_Click);
            // 
            // reverbToolStripMenuItem
            // 
            this.reverbToolStripMenuItem.Name = "reverbToolStripMenuItem";
            this.reverbToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.reverbToolStripMenuItem.Text = "Reverb";
            this.reverbToolStripMenuItem.Click += new System.EventHandler(this.reverbToolStripMenuItem_Click);
            // 
            // volumeNormalizeToolStripMenuItem
            // 
            this.volumeNormalizeToolStripMenuItem.Name = "volumeNormalizeToolStripMenuItem";
            this.volumeNormalizeToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.volumeNormalizeToolStripMenuItem.Text = "Volume Normalize";
            this.volumeNormalizeToolStripMenuItem.Click += new System.EventHandler(this.volumeNormalizeToolStripMenuItem_Click);
            // 
            // highLowPassToolStripMenuItem
            // 
            this.highLowPassToolStripMenuItem.Name = "highLowPassToolStripMenuItem";
            this.highLowPassToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.highLowPassToolStripMenuItem.Text = "High/Low Pass";
            this.highLowPassToolStripMenuItem.Click += new System.EventHandler(this.highLowPassToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lastFMToolStripMenuItem,
            this.colorsToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // lastFMToolStripMenuItem
            // 
            this.lastFMToolStripMenuItem.Name = "lastFMToolStripMenuItem";
            this.lastFMToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.lastFMToolStripMenuItem.Text = "Last FM";
            this.lastFMToolStripMenuItem.Click += new System.EventHandler(this.lastFMToolStripMenuItem_Click);
            // 
            // colorsToolStripMenuItem
            // 
            this.colorsToolStripMenuItem.Name = "colorsToolStripMenuItem";
            this.colorsToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.colorsToolStripMenuItem.Text = "Colors";
            this.colorsToolStripMenuItem.Click += new System.EventHandler(this.colorsToolStripMenuItem_Click);
            // 
            // playlistToolStripMenuItem
            // 
            this.playlistToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.clearToolStripMenuItem1,
            this.removeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.randomToolStripMenuItem,
            this.followCursorToolStripMenuItem,
            this.showGroupsToolStripMenuItem});
            this.playlistToolStripMenuItem.Name = "playlistToolStripMenuItem";
            this.playlistToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.playlistToolStripMenuItem.Text = "Playlist";
            this.playlistToolStripMenuItem.DropDownOpening += new System.EventHandler(this.playlistToolStripMenuItem_DropDownOpening);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.newToolStripMenuItem.Text = "New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // clearToolStripMenuItem1
            // 
            this.clearToolStripMenuItem1.Name = "clearToolStripMenuItem1";
            this.clearToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.clearToolStripMenuItem1.Text = "Clear";
            this.clearToolStripMenuItem1.Click += new System.EventHandler(this.clearToolStripMenuItem1_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(135, 6);
            // 
            // randomToolStripMenuItem
            // 
            this.randomToolStripMenuItem.Name = "randomToolStripMenuItem";
            this.randomToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.randomToolStripMenuItem.Text = "Random";
            this.randomToolStripMenuItem.Click += new System.EventHandler(this.randomToolStripMenuItem_Click);
            // 
            // followCursorToolStripMenuItem
            // 
            this.followCursorToolStripMenuItem.Name = "followCursorToolStripMenuItem";
            this.followCursorToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.followCursorToolStripMenuItem.Text = "Follow Cursor";
            this.followCursorToolStripMenuItem.Click += new System.EventHandler(this.followCursorToolStripMenuItem_Click);
            // 
            // showGroupsToolStripMenuItem
            // 
            this.showGroupsToolStripMenuItem.Name = "showGroupsToolStripMenuItem";
            this.showGroupsToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.showGroupsToolStripMenuItem.Text = "Show Groups";
            this.showGroupsToolStripMenuItem.Click += new System.EventHandler(this.showGroupsToolStripMenuItem_Click);
            // 
            // playbackToolStripMenuItem
            // 
            this.playbackToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PlayToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.previousToolStripMenuItem,
            this.nextToolStripMenuItem});
            this.playbackToolStripMenuItem.Name = "playbackToolStripMenuItem";
            this.playbackToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.playbackToolStripMenuItem.Text = "Playback";
            this.playbackToolStripMenuItem.DropDownOpening += new System.EventHandler(this.playbackToolStripMenuItem_DropDownOpening);
            // 
            // PlayToolStripMenuItem
            // 
            this.PlayToolStripMenuItem.Name = "PlayToolStripMenuItem";
            this.PlayToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.PlayToolStripMenuItem.Text = "Play";
            this.PlayToolStripMenuItem.Click += new System.EventHandler(this.PlayToolStripMenuItem_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // previousToolStripMenuItem
            // 
            this.previousToolStripMenuItem.Name = "previousToolStripMenuItem";
            this.previousToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.previousToolStripMenuItem.Text = "Previous";
            this.previousToolStripMenuItem.Click += new System.EventHandler(this.previousToolStripMenuItem_Click);
            // 
            // nextToolStripMenuItem
            // 
            this.nextToolStripMenuItem.Name = "nextToolStripMenuItem";
            this.nextToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.nextToolStripMenuItem.Text = "Next";
            this.nextToolStripMenuItem.Click += new System.EventHandler(this.nextToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(36, 20);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // contextMenuTabs
            // 
            this.contextMenuTabs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.collectionToolStripMenuItem,
            this.fileBrowserToolStripMenuItem,
            this.artistBrowserToolStripMenuItem,
            this.searchToolStripMenuItem});
            this.contextMenuTabs.Name = "contextMenuTabs";
            this.contextMenuTabs.Size = new System.Drawing.Size(139, 92);
            // 
            // collectionToolStripMenuItem
            // 
            this.collectionToolStripMenuItem.Name = "collectionToolStripMenuItem";
            this.collectionToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.collectionToolStripMenuItem.Text = "Collection";
            this.collectionToolStripMenuItem.Click += new System.EventHandler(this.collectionToolStripMenuItem_Click);
            // 
            // fileBrowserToolStripMenuItem
            // 
            this.fileBrowserToolStripMenuItem.Name = "fileBrowserToolStripMenuItem";
            this.fileBrowserToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.fileBrowserToolStripMenuItem.Text = "File Browser";
            this.fileBrowserToolStripMenuItem.Click += new System.EventHandler(this.fileBrowserToolStripMenuItem_Click);
            // 
            // artistBrowserToolStripMenuItem
            // 
            this.artistBrowserToolStripMenuItem.Name = "artistBrowserToolStripMenuItem";
            this.artistBrowserToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.artistBrowserToolStripMenuItem.Text = "Artist Browser";
            this.artistBrowserToolStripMenuItem.Click += new System.EventHandler(this.artistBrowserToolStripMenuItem_Click);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.searchToolStripMenuItem.Text = "Search";
            this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
            // 
            // contextMenuStripPlaylists
            // 
            this.contextMenuStripPlaylists.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem1,
            this.clearToolStripMenuItem2,
            this.removeToolStripMenuItem1,
            this.toolStripMenuItem4,
            this.randomToolStripMenuItem1,
            this.followCursorToolStripMenuItem1,
            this.showGroupsToolStripMenuItem1});
            this.contextMenuStripPlaylists.Name = "contextMenuStripPlaylists";
            this.contextMenuStripPlaylists.Size = new System.Drawing.Size(139, 142);
            this.contextMenuStripPlaylists.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPlaylists_Opening);
            // 
            // newToolStripMenuItem1
            // 
            this.newToolStripMenuItem1.Name = "newToolStripMenuItem1";
            this.newToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.newToolStripMenuItem1.Text = "New";
            this.newToolStripMenuItem1.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // clearToolStripMenuItem2
            // 
            this.clearToolStripMenuItem2.Name = "clearToolStripMenuItem2";
            this.clearToolStripMenuItem2.Size = new System.Drawing.Size(138, 22);
            this.clearToolStripMenuItem2.Text = "Clear";
            this.clearToolStripMenuItem2.Click += new System.EventHandler(this.clearToolStripMenuItem1_Click);
            // 
            // removeToolStripMenuItem1
            // 
            this.removeToolStripMenuItem1.Name = "removeToolStripMenuItem1";
            this.removeToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.removeToolStripMenuItem1.Text = "Remove";
            this.removeToolStripMenuItem1.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(135, 6);
            // 
            // randomToolStripMenuItem1
            // 
            this.randomToolStripMenuItem1.Name = "randomToolStripMenuItem1";
            this.randomToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.randomToolStripMenuItem1.Text = "Random";
            this.randomToolStripMenuItem1.Click += new System.EventHandler(this.randomToolStripMenuItem_Click);
            // 
            // followCursorToolStripMenuItem1
            // 
            this.followCursorToolStripMenuItem1.Name = "followCursorToolStripMenuItem1";
            this.followCursorToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.followCursorToolStripMenuItem1.Text = "Follow Cursor";
            this.followCursorToolStripMenuItem1.Click += new System.EventHandler(this.followCursorToolStripMenuItem_Click);
            // 
            // showGroupsToolStripMenuItem1
            // 
            this.showGroupsToolStripMenuItem1.Name = "showGroupsToolStripMenuItem1";
            this.showGroupsToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.showGroupsToolStripMenuItem1.Text = "Show Groups";
            this.showGroupsToolStripMenuItem1.Click += new System.EventHandler(this.showGroupsToolStripMenuItem_Click);
            // 
            // contextMenuPlaylist
            // 
            this.contextMenuPlaylist.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRemove,
            this.toolStripMenuItemCrop,
            this.toolStripMenuItem2,
            this.openLocationToolStripMenuItem,
            this.copyNameToolStripMenuItem});
            this.contextMenuPlaylist.Name = "contextMenuPlaylist";
            this.contextMenuPlaylist.Size = new System.Drawing.Size(153, 120);
            // 
            // toolStripMenuItemRemove
            // 
            this.toolStripMenuItemRemove.Name = "toolStripMenuItemRemove";
            this.toolStripMenuItemRemove.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItemRemove.Text = "Remove";
            this.toolStripMenuItemRemove.Click += new System.EventHandler(this.toolStripMenuItemRemove_Click);
            // 
            // toolStripMenuItemCrop
            // 
            this.toolStripMenuItemCrop.Name = "toolStripMenuItemCrop";
            this.toolStripMenuItemCrop.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItemCrop.Text = "Crop";
            this.toolStripMenuItemCrop.Click += new System.EventHandler(this.toolStripMenuItemCrop_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(149, 6);
            // 
            // openLocationToolStripMenuItem
            // 
            this.openLocationToolStripMenuItem.Name = "openLocationToolStripMenuItem";
            this.openLocationToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openLocationToolStripMenuItem.Text = "Open Location";
            this.openLocationToolStripMenuItem.Click += new System.EventHandler(this.openLocationToolStripMenuItem_Click);
            // 
            // copyNameToolStripMenuItem
            // 
            this.copyNameToolStripMenuItem.Name = "copyNameToolStripMenuItem";
            this.copyNameToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.copyNameToolStripMenuItem.Text = "Copy Name";
            this.copyNameToolStripMenuItem.Click += new System.EventHandler(this.copyNameToolStripMenuItem_Click);
            // 
            // contextMenuCollectionView
            // 
            this.contextMenuCollectionView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createPlaylistToolStripMenuItem,
            this.createPlaylistFromAllToolStripMenuItem,
            this.toolStripMenuItem3,
            this.openFileLocationToolStripMenuItem});
            this.contextMenuCollectionView.Name = "contextMenuCollectionView";
            this.contextMenuCollectionView.Size = new System.Drawing.Size(181, 76);
            // 
            // createPlaylistToolStripMenuItem
            // 
            this.createPlaylistToolStripMenuItem.Name = "createPlaylistToolStripMenuItem";
            this.createPlaylistToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.createPlaylistToolStripMenuItem.Text = "Create Playlist";
            this.createPlaylistToolStripMenuItem.Click += new System.EventHandler(this.createPlaylistToolStripMenuItem_Click);
            // 
            // createPlaylistFromAllToolStripMenuItem
            // 
            this.createPlaylistFromAllToolStripMenuItem.Name = "createPlaylistFromAllToolStripMenuItem";
            this.createPlaylistFromAllToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.createPlaylistFromAllToolStripMenuItem.Text = "Create Playlist From All";
            this.createPlaylistFromAllToolStripMenuItem.Click += new System.EventHandler(this.createPlaylistFromAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(177, 6);
            // 
            // openFileLocationToolStripMenuItem
            // 
            this.openFileLocationToolStripMenuItem.Name = "openFileLocationToolStripMenuItem";
            this.openFileLocationToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openFileLocationToolStripMenuItem.Text = "Open File Location";
            this.openFileLocationToolStripMenuItem.Click += new System.EventHandler(this.openLocationToolStripMenuItem_Click);
            // 
            // contextMenuFileBrowser
            // 
            this.contextMenuFileBrowser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BrowserAddToPlaylistToolStripMenuItem,
            this.BrowserCreatePlaylistToolStripMenuItem1});
            this.contextMenuFileBrowser.Name = "contextMenuBrowsers";
            this.contextMenuFileBrowser.Size = new System.Drawing.Size(145, 48);
            // 
            // BrowserAddToPlaylistToolStripMenuItem
            // 
            this.BrowserAddToPlaylistToolStripMenuItem.Name = "BrowserAddToPlaylistToolStripMenuItem";
            this.BrowserAddToPlaylistToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.BrowserAddToPlaylistToolStripMenuItem.Text = "Add To Playlist";
            this.BrowserAddToPlaylistToolStripMenuItem.Click += new System.EventHandler(this.BrowserAddToPlaylistToolStripMenuItem_Click);
            // 
            // BrowserCreatePlaylistToolStripMenuItem1
            // 
            this.BrowserCreatePlaylistToolStripMenuItem1.Name = "BrowserCreatePlaylistToolStripMenuItem1";
            this.BrowserCreatePlaylistToolStripMenuItem1.Size = new System.Drawing.Size(144, 22);
            this.BrowserCreatePlaylistToolStripMenuItem1.Text = "Create Playlist";
            this.BrowserCreatePlaylistToolStripMenuItem1.Click += new System.EventHandler(this.BrowserCreatePlaylistToolStripMenuItem1_Click);
            // 
            // contextMenuCollectionTree
            // 
            this.contextMenuCollectionTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CollectionAddToPlaylistToolStripMenuItem,
            this.CollectionCreatePlaylisttoolStripMenuItem});
            this.contextMenuCollectionTree.Name = "contextMenuBrowsers";
            this.contextMenuCollectionTree.Size = new System.Drawing.Size(145, 48);
            // 
            // CollectionAddToPlaylistToolStripMenuItem
            // 
            this.CollectionAddToPlaylistToolStripMenuItem.Name = "CollectionAddToPlaylistToolStripMenuItem";
            this.CollectionAddToPlaylistToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.CollectionAddToPlaylistToolStripMenuItem.Text = "Add To Playlist";
            this.CollectionAddToPlaylistToolStripMenuItem.Click += new System.EventHandler(this.CollectionAddToPlaylistToolStripMenuItem_Click);
            // 
            // CollectionCreatePlaylisttoolStripMenuItem
            // 
            this.CollectionCreatePlaylisttoolStripMenuItem.Name = "CollectionCreatePlaylisttoolStripMenuItem";
            this.CollectionCreatePlaylisttoolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.CollectionCreatePlaylisttoolStripMenuItem.Text = "Create Playlist";
            this.CollectionCreatePlaylisttoolStripMenuItem.Click += new System.EventHandler(this.CollectionCreatePlaylisttoolStripMenuItem_Click);
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 24);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.collapsableTabMain);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.AllowDrop = true;
            this.splitContainerMain.Panel2.Controls.Add(this.splitContainerPlaylist);
            this.splitContainerMain.Panel2.DoubleClick += new System.EventHandler(this.splitContainerMain_Panel2_DoubleClick);
            this.splitContainerMain.Panel2.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
            this.splitContainerMain.Panel2.DragEnter += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragEnter);
            this.splitContainerMain.Size = new System.Drawing.Size(739, 408);
            this.splitContainerMain.TabIndex = 2;
            // 
            // collapsableTabMain
            // 
            this.collapsableTabMain.ContextMenuStrip = this.contextMenuTabs;
            this.collapsableTabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.collapsableTabMain.Location = new System.Drawing.Point(0, 0);
            this.collapsableTabMain.Name = "collapsableTabMain";
            this.collapsableTabMain.Size = new System.Drawing.Size(243, 408);
            this.collapsableTabMain.TabIndex = 0;
            this.collapsableTabMain.CollapseChanged += new System.Action<bool>(this.collapsableTabMain_CollapseChanged);
            // 
            // splitContainerPlaylist
            // 
            this.splitContainerPlaylist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerPlaylist.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerPlaylist.IsSplitterFixed = true;
            this.splitContainerPlaylist.Location = new System.Drawing.Point(0, 0);
            this.splitContainerPlaylist.Name = "splitContainerPlaylist";
            this.splitContainerPlaylist.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerPlaylist.Panel1
            // 
            this.splitContainerPlaylist.Panel1.Controls.Add(this.tabPlaylists);
            this.splitContainerPlaylist.Panel1.DoubleClick += new System.EventHandler(this.tabPlaylists_DoubleClick);
            // 
            // splitContainerPlaylist.Panel2
            // 
            this.splitContainerPlaylist.Panel2.Controls.Add(this.trackVolume);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.buttonRandom);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.textSearch);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.buttonPrevious);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.fmodVisualization);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.buttonStop);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.buttonNext);
            this.splitContainerPlaylist.Panel2.Controls.Add(this.buttonPlay);
            this.splitContainerPlaylist.Size = new System.Drawing.Size(492, 408);
            this.splitContainerPlaylist.SplitterDistance = 375;
            this.splitContainerPlaylist.TabIndex = 12;
            // 
            // tabPlaylists
            // 
            this.tabPlaylists.AllowDrop = true;
            this.tabPlaylists.ContextMenuStrip = this.contextMenuStripPlaylists;
            this.tabPlaylists.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPlaylists.Location = new System.Drawing.Point(0, 0);
            this.tabPlaylists.Name = "tabPlaylists";
            this.tabPlaylists.SelectedIndex = 0;
            this.tabPlaylists.Size = new System.Drawing.Size(492, 375);
            this.tabPlaylists.TabIndex = 0;
            this.tabPlaylists.DoubleClick += new System.EventHandler(this.tabPlaylists_DoubleClick);
            this.tabPlaylists.DragOver += new System.Windows.Forms.DragEventHandler(this.tabPlaylists_DragOver);
            this.tabPlaylists.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabPlaylists_DragDrop);
            this.tabPlaylists.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabPlaylists_DragEnter);
            // 
            // trackVolume
            // 
            this.trackVolume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.trackVolume.AutoSize = false;
            this.trackVolume.Location = new System.Drawing.Point(414, 0);
            this.trackVolume.Maximum = 100;
            this.trackVolume.Name = "trackVolume";
            this.trackVolume.Size = new System.Drawing.Size(75, 30);
            this.trackVolume.TabIndex = 5;
            this.trackVolume.Scroll += new System.EventHandler(this.trackVolume_Scroll);
            // 
            // buttonRandom
            // 
            this.buttonRandom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRandom.Caption = "s";
            this.buttonRandom.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonRandom.Location = new System.Drawing.Point(161, 5);
            this.buttonRandom.Margin = new System.Windows.Forms.Padding(7, 4, 7, 4);
            this.buttonRandom.Name = "buttonRandom";
            this.buttonRandom.Size = new System.Drawing.Size(39, 19);
            this.buttonRandom.TabIndex = 11;
            this.buttonRandom.Click += new System.EventHandler(this.buttonRandom_Click);
            // 
            // textSearch
            // 
            this.textSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.textSearch.ForeColor = System.Drawing.Color.Gray;
            this.textSearch.Location = new System.Drawing.Point(333, 4);
            this.textSearch.Name = "textSearch";
            this.textSearch.Size = new System.Drawing.Size(75, 20);
            this.textSearch.TabIndex = 10;
            this.textSearch.Text = "Filter";
            this.textSearch.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textSearch.TextChanged += new System.EventHandler(this.textSearch_TextChanged);
            this.textSearch.Leave += new System.EventHandler(this.textSearch_Leave);
            this.textSearch.Enter += new System.EventHandler(this.textSearch_Enter);
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPrevious.Caption = "9";
            this.buttonPrevious.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonPrevious.Location = new System.Drawing.Point(5, 5);
            this.buttonPrevious.Margin = new System.Windows.Forms.Padding(7, 4, 7, 4);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(39, 19);
            this.buttonPrevious.TabIndex = 6;
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // fmodVisualization
            // 
            this.fmodVisualization.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fmodVisualization.BackColor = global::aPlayer2.Properties.Settings.Default.BackColor;
            this.fmodVisualization.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.fmodVisualization.ForeColor = global::aPlayer2.Properties.Settings.Default.ForeColor;
            this.fmodVisualization.Location = new System.Drawing.Point(205, 5);
            this.fmodVisualization.Name = "fmodVisualization";
            this.fmodVisualization.Size = new System.Drawing.Size(122, 19);
            this.fmodVisualization.TabIndex = 3;
            this.fmodVisualization.VisualizationType = ((aPlayer2.FmodVisualization.VisualizationTypes)(global::aPlayer2.Properties.Settings.Default.Visualization));
            // 
            // buttonStop
            // 
            this.buttonStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStop.Caption = "<";
            this.buttonStop.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonStop.Location = new System.Drawing.Point(44, 5);
            this.buttonStop.Margin = new System.Windows.Forms.Padding(7, 4, 7, 4);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(39, 19);
            this.buttonStop.TabIndex = 7;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNext.Caption = ":";
            this.buttonNext.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonNext.Location = new System.Drawing.Point(122, 5);
            this.buttonNext.Margin = new System.Windows.Forms.Padding(7, 4, 7, 4);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(39, 19);
            this.buttonNext.TabIndex = 9;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPlay.Caption = "4";
            this.buttonPlay.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonPlay.Location = new System.Drawing.Point(83, 5);
            this.buttonPlay.Margin = new System.Windows.Forms.Padding(7, 4, 7, 4);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(39, 19);
            this.buttonPlay.TabIndex = 8;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // frmMain
            // 
            this.Left = global::aPlayer2.Properties.Settings.Default.FormX;
            this.Top = global::aPlayer2.Properties.Settings.Default.FormY;
            this.Width = global::aPlayer2.Properties.Settings.Default.FormWidth;
            this.Height = global::aPlayer2.Properties.Settings.Default.FormHeight;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.statusStripMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.Text = "aPlayer Playlist";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuTabs.ResumeLayout(false);
            this.contextMenuStripPlaylists.ResumeLayout(false);
            this.contextMenuPlaylist.ResumeLayout(false);
            this.contextMenuCollectionView.ResumeLayout(false);
            this.contextMenuFileBrowser.ResumeLayout(false);
            this.contextMenuCollectionTree.ResumeLayout(false);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerPlaylist.Panel1.ResumeLayout(false);
            this.splitContainerPlaylist.Panel2.ResumeLayout(false);
            this.splitContainerPlaylist.Panel2.PerformLayout();
            this.splitContainerPlaylist.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            // Set once the window has its saved size: the splitter keeps its proportion when resized.
            this.splitContainerMain.SplitterDistance = global::aPlayer2.Properties.Settings.Default.SplitterWidth;

        }

        /// <summary>
        /// Designer container that the context menus are created with. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Starts empty. Its items are created and removed at run time by UpdateStatus and
        /// UpdateStatusMessage.
        /// </summary>
        private System.Windows.Forms.StatusStrip statusStripMain;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem collectionToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pathsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rescanToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playerWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem collectionViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showPanelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem effectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem crossfadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem equalizerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reverbToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem volumeNormalizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem highLowPassToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lastFMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem colorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playlistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem randomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem followCursorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showGroupsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playbackToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PlayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem previousToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nextToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuTabs;
        private System.Windows.Forms.ToolStripMenuItem collectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileBrowserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem artistBrowserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPlaylists;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem randomToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem followCursorToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem showGroupsToolStripMenuItem1;
        private System.Windows.Forms.ContextMenuStrip contextMenuPlaylist;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRemove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCrop;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem openLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyNameToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuCollectionView;
        private System.Windows.Forms.ToolStripMenuItem createPlaylistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createPlaylistFromAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem openFileLocationToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuFileBrowser;
        private System.Windows.Forms.ToolStripMenuItem BrowserAddToPlaylistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem BrowserCreatePlaylistToolStripMenuItem1;
        private System.Windows.Forms.ContextMenuStrip contextMenuCollectionTree;
        private System.Windows.Forms.ToolStripMenuItem CollectionAddToPlaylistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CollectionCreatePlaylisttoolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        /// <summary>
        /// Side panel host. Pages are added, removed, found and selected by their title strings.
        /// </summary>
        private aPlayer2.CollapsableTab collapsableTabMain;
        private System.Windows.Forms.SplitContainer splitContainerPlaylist;
        /// <summary>
        /// Holds one page per playlist, plus the collection view page while that view is open.
        /// </summary>
        private System.Windows.Forms.TabControl tabPlaylists;
        private aPlayer2.VolumeTrackBar trackVolume;
        private aPlayer2.CommandButton buttonRandom;
        /// <summary>
        /// Also serves as its own placeholder, handled in textSearch_Enter and textSearch_Leave.
        /// </summary>
        private System.Windows.Forms.TextBox textSearch;
        private aPlayer2.CommandButton buttonPrevious;
        /// <summary>
        /// Colors come from settings at startup and are reapplied by ColorWindow_ColorChanged.
        /// </summary>
        private aPlayer2.FmodVisualization fmodVisualization;
        private aPlayer2.CommandButton buttonStop;
        private aPlayer2.CommandButton buttonNext;
        /// <summary>
        /// The load, pause and stop handlers switch its caption to reflect the playback state.
        /// </summary>
        private aPlayer2.CommandButton buttonPlay;

        private void lastFMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The window is not kept in a field. Closing it reloads the credentials through
            // LastfmWindow_FormClosed.
            frmLastfm Window = new frmLastfm();

            Window.FormClosed += new FormClosedEventHandler(LastfmWindow_FormClosed);

            Window.Visible = true;
            Window.BringToFront();
        }

        private void LastfmWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            UpdateLastfmStatus();
        }
        
        /// <summary>
        /// Restores playlists from the database in ID order, then deletes all saved playlist rows.
        /// They are written back on close by SavePlaylist, so the tables only hold data between
        /// sessions.
        /// </summary>
        private void LoadPlaylists()
        {
            RecordSet P = new RecordSet("SELECT ID, Name FROM tabPlaylists ORDER BY ID;");

            // A first run with no saved playlists gets a single "Default" playlist.
            if(P.RecordCount > 0)
            {
                while(!P.EOF)
                {
                    // Field 1 is Name and field 0 is ID, matching the SELECT column order.
                    CreatePlaylist((string)P.FieldValue(1)).AddTracksFromList(FileCollection.GetTracksFromQuery(
                        "SELECT Path FROM tabPlaylistItems WHERE Playlist = " + Convert.ToInt32(P.FieldValue(0)) + " ORDER BY [Index];"));
                    // Moves to the next saved playlist row once its tracks have been added.
                    P.MoveNext();
                }
            }
            else
            {
                CreatePlaylist("Default");
            }

            SqlCommand.Exec("DELETE FROM tabPlaylists; DELETE FROM tabPlaylistItems;");

            // Playback starts on whichever tab is selected after loading, not on a stored choice.
            _ActivePlaylist = CurrentPlaylist;
        }

        private void MainTimer_Tick(object sender, EventArgs e)
        {
            // Windows Forms timers tick on the UI thread, so FmodSystem.Update and the position
            // read run there every 100 ms.
            FmodSystem.Update();
            
            // Cached for TrackTimer_Tick, which turns it into status text every second.
            CurrentTrackPosition = FmodSystem.Position;
        }

        /// <summary>
        /// Pauses playback while seeking, so the audio does not run during the drag; MouseUp
        /// resumes it.
        /// </summary>
        private void newProgressbar_MouseDown(object sender, MouseEventArgs e)
        {
            // Seeking starts only while a track is loaded. MouseUp clears the flag and unpauses
            // even when this branch did not run.
            if (FmodSystem.IsPlaying)
            {
                ToolStripProgressBar P = (ToolStripProgressBar)sender;

                P.Tag = true;

                FmodSystem.Pause = true;

                // The timer carries the bar in its own Tag, so the shared tick handler knows which
                // bar to read.
                System.Windows.Forms.Timer PositionTimer = new System.Windows.Forms.Timer();
                PositionTimer.Tag = P;
                PositionTimer.Interval = 1;
                PositionTimer.Tick += new EventHandler(PositionTimer_Tick);
                PositionTimer.Start();
            }
        }

        private void newProgressbar_MouseUp(object sender, MouseEventArgs e)
        {
            ToolStripProgressBar P = (ToolStripProgressBar)sender;

            P.Tag = false;

            FmodSystem.Pause = false;
        }

        /// <summary>
        /// Runs about every millisecond while the seek bar is held. It maps the mouse X position
        /// across the bar's width onto the track length. Example: X=50 on a 100-pixel bar of a
        /// 240000 ms track gives 120000 ms and a bar value of 50.
        /// </summary>
        private void PositionTimer_Tick(object sender, EventArgs e)
        {
            int NewPosition;

            System.Windows.Forms.Timer PositionTimer = (System.Windows.Forms.Timer)sender;
            ToolStripProgressBar P = (ToolStripProgressBar)PositionTimer.Tag;

            // Converted to the inner ProgressBar's client space, so X is 0 at the bar's left edge.
            Point MousePoint = P.ProgressBar.PointToClient(Control.MousePosition);

            // The bar's Tag is the "mouse held" flag set by MouseDown and cleared by MouseUp. When
            // it is cleared, the timer stops itself on its next tick.
            if ((bool)P.Tag)
            {
                NewPosition = (int)(((float)MousePoint.X / P.Width) * CurrentTrackLength);

                // A result at or left of the bar start, or past its end, leaves the position
                // unchanged.
                if (NewPosition > 0 && NewPosition <= CurrentTrackLength)
                {
                    FmodSystem.Position = NewPosition;
                    P.Value = (int)(((float)NewPosition / CurrentTrackLength) * 100);
                }
            }
            else
            {
                PositionTimer.Stop();
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateBlankPlaylist();
        }

        private void nextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PlayNextTrack();
        }

        private void openLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the folder of the selected tab's current track. Process.Start hands a folder
            // path to the shell.
            System.Diagnostics.Process.Start(new FileInfo(CurrentPlaylist.CurrentTrack.FileName).DirectoryName);
        }

        private void pathsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCollection CollectPathsWindow = new frmCollection();
            // The paths window raises ScanCollection with the chosen folders, which
            // CollectionPaths_ScanCollection adds one by one.
            CollectPathsWindow.ScanCollection += new frmCollection.StringArrayHandler(CollectionPaths_ScanCollection);
            CollectPathsWindow.Visible = true;
            CollectPathsWindow.BringToFront();
        }

        private void playbackToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Reads "Play" when paused or stopped, and "Pause" while audio is running.
            PlayToolStripMenuItem.Text = FmodSystem.Pause || !FmodSystem.IsPlaying ? "Play" : "Pause";
            // Stop is enabled only while FMOD reports a track playing.
            stopToolStripMenuItem.Enabled = FmodSystem.IsPlaying;
        }

        /// <summary>
        /// Paths dropped on the player window replace the current playlist's contents. If the
        /// current tab is the collection view, a new playlist named after the first path's folder
        /// is used instead.
        /// </summary>
        private void PlayerWindow_AddToPlaylist(string[] Paths)
        {
            PlayList CurrentPlaylist = this.CurrentPlaylist;

            if(CurrentPlaylist == CollectionView)
            {
                CurrentPlaylist = CreatePlaylist(File.Exists(Paths[0]) ? 
                    new FileInfo(Paths[0]).Directory.Name : new DirectoryInfo(Paths[0]).Name, true);
            }

            CurrentPlaylist.Clear();

            foreach (string Path in Paths)
            {
                CurrentPlaylist.AddFromPath(Path);
            }

            // PlayNextTrack uses ActivePlaylist, which may be a different list from the one just
            // filled.
            PlayNextTrack();

            AutoSizeColumns(CurrentPlaylist);
        }

        /// <summary>
        /// Closing the player window unhooks every handler it was given. If the main form is hidden
        /// at that point, nothing visible remains, so the app exits.
        /// </summary>
        private void PlayerWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            PlayerWindow.Play -= new NoArgsHandler(PlayerWindow_Play);
            PlayerWindow.Stop -= new NoArgsHandler(PlayerWindow_Stop);
            PlayerWindow.Previous -= new NoArgsHandler(PlayerWindow_Previous);
            PlayerWindow.Next -= new NoArgsHandler(PlayerWindow_Next);
            PlayerWindow.FormClosed -= new FormClosedEventHandler(PlayerWindow_FormClosed);
            PlayerWindow.AddToPlaylist -= new Action<string[]>(PlayerWindow_AddToPlaylist);
            PlayerWindow.Open -= new NoArgsHandler(PlayerWindow_Open);
            // The menu check is cleared here because this handler also runs when the user closes
            // the window directly.
            playerWindowToolStripMenuItem.Checked = false;
            PlayerWindow.Dispose();
            PlayerWindow = null;

            if (!Visible)
            {
                Application.Exit();
            }
        }

        private void PlayerWindow_Next()
        {
            PlayNextTrack();
        }
        
        /// <summary>
        /// Toggles the main form's visibility from the player window. The hidden state is what
        /// PlayerWindow_FormClosed checks before exiting.
        /// </summary>
        private void PlayerWindow_Open()
        {
            Visible = !Visible;
        }
        
        private void PlayerWindow_Play()
        {
            // Plays the active list's current track. A null current track leaves playback
            // unchanged.
            PlayTrack(ActivePlaylist.CurrentTrack);
        }

        private void PlayerWindow_Previous()
        {
            PlayLastTrack();
        }

        private void PlayerWindow_Stop()
        {
            StopTrack();
        }

        private void playerWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreatePlayerWindow(PlayerWindow == null);
        }

        /// <summary>
        /// An empty active playlist leaves playback unchanged, so the media keys and buttons do
        /// nothing there.
        /// </summary>
        public void PlayLastTrack()
        {
            if (ActivePlaylist.Items.Count > 0)
            {
                PlayTrack(ActivePlaylist.LastTrack());
            }
        }

        private void playlistToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // The checks mirror the selected tab. With no tab selected and the view closed,
            // CurrentPlaylist is null and the checks keep their previous state.
            PlayList CurrentPlaylist = this.CurrentPlaylist;

            if (CurrentPlaylist != null)
            {
                followCursorToolStripMenuItem.Checked = CurrentPlaylist.FollowCursor;
                randomToolStripMenuItem.Checked = CurrentPlaylist.Shuffle;
                showGroupsToolStripMenuItem.Checked = CurrentPlaylist.ShowGroups;
            }
        }

        public void PlayNextTrack()
        {
            // Same guard as PlayLastTrack: an empty active list makes Next, the media key and end
            // of track do nothing.
            if (ActivePlaylist.Items.Count > 0)
            {
                PlayTrack(ActivePlaylist.NextTrack());
            }
        }

        private void PlayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(FmodSystem.IsPlaying)
            { 
                FmodSystem.Pause = !FmodSystem.Pause;
            }
            else
            {
                PlayTrack(ActivePlaylist.CurrentTrack);
            }
        }
        
        /// <summary>
        /// Playing an item makes its owning list the active playlist, so next and previous follow
        /// the list the user played from rather than the visible tab.
        /// </summary>
        private void PlayTrack(PlayList.PlayListItem Track)
        {
            // Null tracks are ignored, so callers can pass playlist lookups straight through
            // without checking.
            if (Track != null)
            {
                // Track.ListView is cast to PlayList, so items must come from a PlayList;
                // CollectionView is passed here too through its PlayTrack event.
                ActivePlaylist = (PlayList)Track.ListView;
                // Setting CurrentTrack keeps the list's cursor on the played item, so next and
                // previous step from it.
                ActivePlaylist.CurrentTrack = Track;
                // CurrentTrackInfo must be set before QueueTrack, because LoadedTrack reads it
                // once FMOD has loaded the file.
                CurrentTrackInfo = ActivePlaylist.FileInfo(Track);
                FmodSystem.QueueTrack(Track.FileName);
            }
        }

        private void previousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PlayLastTrack();
        }

        private void randomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CurrentPlaylist.Shuffle = !CurrentPlaylist.Shuffle;
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeletePlaylist();
        }

        private void rescanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Goes through the collection tree panel, so that panel must be open.
            FilesCollection.RescanCollection();
        }

        private void reverbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click opens a new reverb window. The click does not switch the effect.
            frmReverb ReverbWindow = new frmReverb();
            ReverbWindow.Visible = true;
            ReverbWindow.BringToFront();
        }

        private void SearchTimer_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer SearchTimer = (System.Windows.Forms.Timer)sender;
            // Every timer stops after one tick whether or not it applies the filter, so stale
            // timers do not keep firing.
            SearchTimer.Stop();
            
            if (textSearch.Text == (string)SearchTimer.Tag)
            {
                // "Filter" is the placeholder shown when the box is empty, so it means no filter.
                if (textSearch.Text.Equals("Filter"))
                {
                    CurrentPlaylist.Filter = string.Empty;
                }
                else
                {
                    CurrentPlaylist.Filter = textSearch.Text;
                }
            }
        }
        
        private void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateCollectionSearch(CollectionSearch == null);
        }

        private void showGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CurrentPlaylist.ShowGroups = !CurrentPlaylist.ShowGroups;
            // Also stored as the default for playlists created later. It reaches disk when
            // settings are saved on close.
            Properties.Settings.Default.GroupPlaylists = CurrentPlaylist.ShowGroups;
        }

        /// <summary>
        /// Shows the bottom panel when Shown is true, and sets the menu check to match.
        /// </summary>
        private void ShowPanel(bool Shown)
        {
            showPanelToolStripMenuItem.Checked = Shown;
            splitContainerPlaylist.Panel2Collapsed = !Shown;
        }

        private void showPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing the collapsed flag flips visibility: a collapsed panel is shown, and a shown
            // panel is collapsed.
            ShowPanel(splitContainerPlaylist.Panel2Collapsed);
        }

        private void splitContainerMain_Panel2_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the empty area around the playlist tabs creates a new numbered
            // playlist.
            CreateBlankPlaylist();
        }

        private void splitContainerMain_Panel2_DragDrop(object sender, DragEventArgs e)
        {
            // Drops on the area around the tabs get the same handling as drops on tabPlaylists.
            tabPlaylists_DragDrop(sender, e);
        }

        private void splitContainerMain_Panel2_DragEnter(object sender, DragEventArgs e)
        {
            tabPlaylists_DragEnter(sender, e);
        }
        
        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopTrack();
        }

        /// <summary>
        /// Freeing the channels and calling Update at once makes IsPlaying false before the status
        /// shows Stopped.
        /// </summary>
        private void StopTrack()
        {
            FmodSystem.FreeChannels();
            FmodSystem.Update();
            // The Playing entry's label changes to "Stopped", because Process and Description
            // differ, and its bar goes to 0.
            UpdateStatus("Playing", "Stopped", 0);
        }

        private void audioscrobbler_Submitted(object sender, EventArgs e)
        {
            // Progress -2 selects the timed message path, so the confirmation replaces the strip
            // for three seconds.
            UpdateStatus("Submitted track to lastfm", -2);
        }

        /// <summary>
        /// Submission is done in two steps: Connect here, then Submit in the ConnectionEstablished
        /// handler. The client is created once per settings load and reused for later tracks.
        /// </summary>
        private void SubmitTrack()
        {
            // The password hash is computed lazily from LastFM[1] and cached in LastFM[2] until
            // UpdateLastfmStatus resets it.
            if (LastFM[2] == string.Empty)
            {
                LastFM[2] = Audioscrobbler.GetPasswordMD5(LastFM[1]);
            }

            if(audioscrobbler == null)
            {
                audioscrobbler = new Audioscrobbler("CLIENT_ID", "0.1", LastFM[0], LastFM[2]);
                audioscrobbler.ConnectionFailed += new EventHandler(audioscrobbler_ConnectionFailed);
                audioscrobbler.Submitted += new EventHandler(audioscrobbler_Submitted);
                audioscrobbler.ConnectionEstablished += new EventHandler(audioscrobbler_ConnectionEstablished);
            }

            audioscrobbler.Connect();
        }

        /// <summary>
        /// Sends the track's length in seconds; CurrentTrackLength is in milliseconds, so 215000 ms
        /// becomes 215.
        /// </summary>
        private void audioscrobbler_ConnectionEstablished(object sender, EventArgs e)
        {
            ((Audioscrobbler)sender).Submit(CurrentTrackInfo[1], CurrentTrackInfo[3], 
                CurrentTrackInfo[2], "1", CurrentTrackLength / 1000);
        }

        private void audioscrobbler_ConnectionFailed(object sender, EventArgs e)
        {
            // Also shown as a timed message through the -2 path.
            UpdateStatus("Failed to track to lastfm", -2);
        }
        
        private void tabPlaylists_DoubleClick(object sender, EventArgs e)
        {
            CreateBlankPlaylist();
        }

        /// <summary>
        /// A drop on a tab header goes to that tab's playlist. Any other drop creates a new
        /// playlist: from files, or from a string that names the source control.
        /// </summary>
        private void tabPlaylists_DragDrop(object sender, DragEventArgs e)
        {
            // Drop coordinates are in screen space, so they are converted to tabPlaylists client
            // space before each header test.
            for (int i = 0; i < tabPlaylists.TabPages.Count; i++)
            {
                if (tabPlaylists.GetTabRect(i).Contains(
                    tabPlaylists.PointToClient(new Point(e.X, e.Y))))
                {
                    // Goes to the selected playlist, which DragOver has already switched to the
                    // hovered tab.
                    CurrentPlaylist.listPlaylist_DragDrop(sender, e);
                    return;
                }
            }

            // GetData returns null when the drag carries no file list, which sends the drop to the
            // string branch.
            string[] Files = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (Files != null)
            {
                // The new playlist is named after the first dropped item: the parent folder of a
                // file, or the folder itself.
                PlayList CurrentPlaylist = CreatePlaylist(File.Exists(Files[0]) ? 
                    new FileInfo(Files[0]).Directory.Name : new DirectoryInfo(Files[0]).Name, true);

                foreach (string Path in Files)
                {
                    CurrentPlaylist.AddFromPath(Path);
                }

                AutoSizeColumns(CurrentPlaylist);
            }
            else
            {
                // The string payload only names the source; the actual items are read from that
                // control's current selection.
                switch ((string)e.Data.GetData("System.String"))
                {
                    case "Collection":
                        // Uses the tree's selected node. A null node creates no playlist.
                        CreatePlaylistFromNode(FilesCollection.treeCollection.SelectedNode);
                        break;

                    case "FileBrowser":
                        CreatePlaylistFromListItem(FilesBrowser.GetSelected());
                        break;

                    case "Collection+SearchDialog":
                        // Both the title and the query come from the search panel. The new tab is
                        // then selected as the last page.
                        CreatePlaylist(CollectionSearch.GetTitle(), true).AddTracksFromList(
                            FileCollection.GetTracksFromCriteria(CollectionSearch.GetQuery()));
                        tabPlaylists.SelectedTab = tabPlaylists.TabPages[tabPlaylists.TabCount - 1];
                        break;

                    case "SimilarArtists":
                        // Takes the first selected artist. Its Tag supplies the value matched
                        // against tabTracks.Artist.
                        ListViewItem LVI = ArtistsBrowser.SelectedItems[0];
                        CreatePlaylist(LVI.Text, true).AddTracksFromList(
                            FileCollection.GetTracksFromCriteria("tabTracks.Artist = " + LVI.Tag));
                        break;
                }
            }
        }

        /// <summary>
        /// Only file drops and string drops are accepted; any other format leaves the effect at
        /// None.
        /// </summary>
        private void tabPlaylists_DragEnter(object sender, DragEventArgs e)
        {
            foreach (string Format in e.Data.GetFormats())
            {
                switch (Format)
                {
                    case "FileDrop":
                    case "System.String":
                        e.Effect = DragDropEffects.Copy;
                        return;
                }
            }
        }

        /// <summary>
        /// Hovering a tab selects it, so the drop lands on that playlist; the collection view tab
        /// refuses drops.
        /// </summary>
        private void tabPlaylists_DragOver(object sender, DragEventArgs e)
        {
            ActivatePlaylist(new Point(e.X, e.Y));
            e.Effect = (CurrentPlaylist != CollectionView) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Selects the tab whose header contains the screen point p; a point outside every header
        /// leaves the selection unchanged.
        /// </summary>
        private void ActivatePlaylist(Point p)
        {
            Point Cursor = tabPlaylists.PointToClient(p);

            for (int i = 0, l = tabPlaylists.TabPages.Count; i < l; i++)
            {
                if (tabPlaylists.GetTabRect(i).Contains(Cursor))
                {
                    tabPlaylists.SelectedTab = tabPlaylists.TabPages[i];
                    break;
                }
            }
        }

        /// <summary>
        /// Placeholder handling: the grey "Filter" text is cleared on focus and put back on leave
        /// if the box is empty. Each change still goes through the debounce in TextChanged.
        /// </summary>
        private void textSearch_Enter(object sender, EventArgs e)
        {
            if (textSearch.Text.Equals("Filter"))
            {
                textSearch.Text = string.Empty;
                // Typed text is shown in black, and grey marks the placeholder.
                textSearch.ForeColor = Color.Black;
            }
        }

        private void textSearch_Leave(object sender, EventArgs e)
        {
            if (textSearch.Text.Equals(string.Empty))
            {
                // Restoring the placeholder raises TextChanged, and the resulting timer clears the
                // filter, since "Filter" means none.
                textSearch.Text = "Filter";
                textSearch.ForeColor = Color.Gray;
            }
        }

        /// <summary>
        /// Debounces the filter box. Each keystroke starts a 500 ms timer tagged with the text at
        /// that moment. Only the timer whose tag still matches the current text applies the filter,
        /// so typing "abc" quickly filters once.
        /// </summary>
        private void textSearch_TextChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer SearchTimer = new System.Windows.Forms.Timer();
            // The tag records the text at this keystroke, so the tick can compare it with the text
            // 500 ms later.
            SearchTimer.Tag = textSearch.Text;
            SearchTimer.Interval = 500;
            SearchTimer.Tick += new EventHandler(SearchTimer_Tick);
            SearchTimer.Start();
        }
        
        /// <summary>
        /// Display mode shared by ToggleTimeFormat and TrackTimer_Tick. The default shows elapsed
        /// time.
        /// </summary>
        private static TimeFormat Format = TimeFormat.Elapsed;

        private enum TimeFormat
        {
            Elapsed = 1,
            Remaining = 2
        }

        /// <summary>
        /// Flips between elapsed and remaining time. The change shows on the next TrackTimer tick,
        /// within a second.
        /// </summary>
        public static void ToggleTimeFormat()
        {
            if (Format == TimeFormat.Elapsed)
            {
                Format = TimeFormat.Remaining;
            }
            else
            {
                Format = TimeFormat.Elapsed;
            }
        }

        private void toolStripMenuItemCrop_Click(object sender, EventArgs e)
        {
            // Crop and Remove act on the selected rows of the selected tab's list.
            CurrentPlaylist.CropSelected();
        }

        private void toolStripMenuItemRemove_Click(object sender, EventArgs e)
        {
            CurrentPlaylist.RemoveSelected();
        }

        /// <summary>
        /// Elapsed or remaining time is built from the cached position, and only minutes and
        /// seconds are shown, so 3725000 ms shows as 02:05.
        /// </summary>
        private void TrackTimer_Tick(object sender, EventArgs e)
        {
            if (FmodSystem.IsPlaying)
            {
                TimeSpan CurrentTime;

                if (Format == TimeFormat.Elapsed)
                {
                    // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds,
                    // so the cached position is used as milliseconds.
                    CurrentTime = new TimeSpan(0,0, 0, 0, CurrentTrackPosition);
                }
                else
                {
                    // Remaining time is length minus position: 240000 minus 60000 gives 180000 ms,
                    // shown as 03:00.
                    CurrentTime = new TimeSpan(0, 0, 0, 0,
                        CurrentTrackLength - CurrentTrackPosition);
                }

                // Percentage of the track played, passed to the "Playing" bar; 60000 of 240000 ms
                // gives 25.
                double CurrentPositionPercentage = (double)CurrentTrackPosition / CurrentTrackLength * 100;

                CurrentTrackTime = string.Format("{0:00}:{1:00}",
                    CurrentTime.Minutes, CurrentTime.Seconds);

                // Goes to the Playing entry, whose bar is the seek bar. Its label shows the track
                // text, bit rate and time.
                UpdateStatus("Playing", "Playing: " + CurrentTrackText +
                    " × " + CurrentTrackBitRate + "kbps × " + CurrentTrackTime,
                    (int)CurrentPositionPercentage);
            }
            else
            {
                // While nothing plays, each tick resets the time and the Playing entry.
                CurrentTrackTime = "00:00";
                UpdateStatus("Playing", "Stopped", 0);
            }
        }

        /// <summary>
        /// The slider runs 0 to 100 and FMOD volume runs 0 to 1, so position 75 becomes 0.75.
        /// </summary>
        private void trackVolume_Scroll(object sender, EventArgs e)
        {
            FmodSystem.Volume = (float)trackVolume.Position / 100;
        }

        /// <summary>
        /// Rebuilds the scrobble credentials from settings. Setting audioscrobbler to null forces a
        /// new client with the new credentials on the next submission. It runs at startup and
        /// whenever the settings window closes.
        /// </summary>
        private void UpdateLastfmStatus()
        {
            LastFM = new string[] { string.Empty, string.Empty, string.Empty };
            audioscrobbler = null;

            if (Properties.Settings.Default.LastFmEnabled)
            {
                // User and password are copied from settings. The hash slot stays empty for
                // SubmitTrack to fill.
                LastFM[0] = Properties.Settings.Default.LastFmUser;
                LastFM[1] = Properties.Settings.Default.LastFmPass;
                LastFM[2] = string.Empty;
                lastFMToolStripMenuItem.Checked = true;
            }
            else
            {
                lastFMToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Unpacks an argument array; two entries use the single-name form, anything else uses the
        /// three-argument form.
        /// </summary>
        private void UpdateStatus(object[] Parameters)
        {
            // Two entries mean process and progress, and three mean process, description and
            // progress. The casts expect exactly those types.
            if (Parameters.Length == 2)
            {
                UpdateStatus((string)Parameters[0], (int)Parameters[1]);
            }
            else
            {
                UpdateStatus((string)Parameters[0], (string)Parameters[1], (int)Parameters[2]);
            }
        }

        private void UpdateStatus(string Process, int Progress)
        {
            UpdateStatus(Process, Process, Progress);
        }

        /// <summary>
        /// Replaces the whole status strip with one message for Duration milliseconds. Every
        /// tracked process is forgotten, so their bars are rebuilt from scratch on their next
        /// update.
        /// </summary>
        public void UpdateStatusMessage(string Message, int Duration)
        {
            // Set first, so UpdateStatus drops every update, including further -2 messages, until
            // the timer ends the pause.
            StatusPaused = true;
            Processes.Clear();
            statusStripMain.Items.Clear();

            // The message label is the only item left on the strip.
            statusStripMain.Items.Add(new ToolStripLabel(Message));
            // This is a System.Timers timer, so Elapsed fires on a thread-pool thread; the handler
            // has to marshal the strip clear back onto the UI thread.
            System.Timers.Timer PauseTimer = new System.Timers.Timer(Duration);
            PauseTimer.Elapsed += new System.Timers.ElapsedEventHandler(UnpauseTimer_Elapsed);
            PauseTimer.Start();
        }

        private void UnpauseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Clearing the strip and resetting StatusPaused happen only after the delay; the timer
            // disposes itself because nothing else keeps a reference to it.
            Invoke(new NoArgsHandler(statusStripMain.Items.Clear));
            // Invoke waits for the UI thread, so the strip is already empty when updates are
            // allowed again.
            StatusPaused = false;
            ((System.Timers.Timer)sender).Dispose();
        }

        /// <summary>
        /// Central status updater; every other UpdateStatus overload and every child control's
        /// Status event ends here. Progress 0 or more creates or updates a label and progress bar
        /// keyed by Process. Progress -1 removes that pair. Progress -2 or lower shows Process as a
        /// message for three seconds.
        /// </summary>
        private void UpdateStatus(string Process, string Description, int Progress)
        {
            // Status events can arrive from worker threads, so the call is sent back to the UI
            // thread before the status strip or the Processes dictionary is touched.
            if (InvokeRequired)
            {
                Invoke(new Action<string, string, int>(UpdateStatus), new object[] {Process, Description, Progress});
                return;
            }

            // While a timed message is on screen, all status updates are dropped instead of
            // queued. A "Playing" entry therefore reappears only on the next TrackTimer tick after
            // the pause ends.
            if (StatusPaused)
            {
                return;
            }

            // Guards Processes, although the Invoke above already brings every caller onto the UI
            // thread.
            lock (Processes)
            {
                try
                {
                    if (Progress > -1)
                    {
                        object[] Parameters;

                        // The first update for a process name creates its label and bar. Later
                        // updates find them here.
                        if (!Processes.TryGetValue(Process, out Parameters))
                        {
                            ToolStripLabel NewLabel = new ToolStripLabel(Description);
                            // The label is added before its bar, so each process appears as label
                            // then bar on the strip.
                            statusStripMain.Items.Add(NewLabel);

                            ToolStripProgressBar NewProgressbar = new ToolStripProgressBar();
                            NewProgressbar.Style = ProgressBarStyle.Continuous;

                            // Only the playback bar gets mouse handlers, which makes it the seek
                            // bar; bars for other processes stay display-only. They are joined to
                            // the hosted bar itself: Mono's host does not pass its mouse events on.
                            if (Process == "Playing")
                            {
                                NewProgressbar.ProgressBar.MouseDown += delegate(object s, MouseEventArgs a) { newProgressbar_MouseDown(NewProgressbar, a); };
                                NewProgressbar.ProgressBar.MouseUp += delegate(object s, MouseEventArgs a) { newProgressbar_MouseUp(NewProgressbar, a); };
                            }

                            statusStripMain.Items.Add(NewProgressbar);
                            // Both items are stored together so that a -1 call can remove the
                            // pair.
                            Processes.Add(Process, new object[] { NewLabel, NewProgressbar });
                        }
                        else
                        {
                            // When Process and Description are equal, the call came through the
                            // two-argument overload, so the label keeps the text it was created
                            // with.
                            if (Process != Description)
                            {
                                ToolStripLabel L = (ToolStripLabel)Parameters[0];
                                L.Text = Description;
                            }

                            ToolStripProgressBar Progressbar = (ToolStripProgressBar)Parameters[1];

                            // Values at or above Maximum (100 by default) are skipped rather than
                            // clamped, so a bar never shows 100 through this path.
                            if (Progress < Progressbar.Maximum)
                            {
                                Progressbar.Value = Progress;
                            }
                        }
                    }
                    else if(Progress > -2)
                    {
                        object[] Parameters;

                        if (Processes.TryGetValue(Process, out Parameters))
                        {
                            statusStripMain.Items.Remove((ToolStripLabel)Parameters[0]);
                            statusStripMain.Items.Remove((ToolStripProgressBar)Parameters[1]);
                        }

                        // Removing a key that is not present is a no-op on Dictionary, so a -1
                        // call for an unknown process is harmless.
                        Processes.Remove(Process);
                    }
                    else
                    {
                        // The process text is the message and the description is not used.
                        // ("Submitted track to lastfm", -2) shows that text for 3000 ms.
                        UpdateStatusMessage(Process, 3000);
                    }
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        private void volumeNormalizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FmodSystem.EnableNormalize(!FmodSystem.NormalizeEnabled);
        }

        /// <summary>
        /// Lazily resolves the playlist that playback commands act on. With no playlists and no
        /// selected tab it creates "Default" first, so callers never get null because the tab set
        /// is empty.
        /// </summary>
        private PlayList ActivePlaylist
        {
            get
            {
                if (_ActivePlaylist == null)
                {
                    // CurrentPlaylist falls back to CollectionView, so a shown collection view
                    // keeps "Default" from being created.
                    if (CurrentPlaylist == null && Playlists.Count == 0)
                    {
                        CreatePlaylist("Default");
                    }

                    // Fixed to the tab selected at first use. Switching tabs later does not change
                    // it until it is set again.
                    _ActivePlaylist = CurrentPlaylist;
                }

                return _ActivePlaylist;
            }
            set
            {
                // Set by PlayTrack and LoadPlaylists. DeletePlaylist sets null so the getter
                // resolves it again.
                _ActivePlaylist = value;
            }
        }

        /// <summary>
        /// The playlist on the selected tab. Any tab that is not in Playlists, which means the
        /// collection view tab, maps to CollectionView. This can be null when that view is closed.
        /// </summary>
        public PlayList CurrentPlaylist
        {
            get
            {
                PlayList P;

                if (tabPlaylists.SelectedTab != null)
                {
                    if (Playlists.TryGetValue(tabPlaylists.SelectedTab, out P))
                    {
                        return P;
                    }
                    else
                    {
                        return CollectionView;
                    }
                }
                else
                {
                    return CollectionView;
                }
            }
        }

        private void copyNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SelectedTrack is the highlighted row, while Open Location uses the list's
            // CurrentTrack. The copied text joins Details 1 and 3 with " - ".
            PlayList.PlayListItem CurrentTrack = CurrentPlaylist.SelectedTrack();

            if (CurrentTrack != null)
            {
                Clipboard.SetText(CurrentTrack.Details[1] + " - " + CurrentTrack.Details[3]);
            }
        }
    }
}
