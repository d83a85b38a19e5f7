/*
 * Shows a music playlist as a Windows Forms details list and drives track order for a player:
 * tracks come from files, folders, drag-and-drop and collection queries, each becoming a
 * PlayListItem whose length column is formatted from raw milliseconds. Folder scans run on a
 * BackgroundWorker and hand their items back to the UI thread through Invoke, then report progress
 * and completion through the Status and DoneAddingFiles events. Next, previous and random picks
 * use either list order, the selection (FollowCursor) or a stored shuffle order, and the player's
 * loaded, paused and stopped events set the current row's icon. Filtering saves the full list in
 * SearchCache and rebuilds Items from it, and SavePlaylist writes the rows to database tables.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace aPlayer2
{	
	/// <summary>
	/// Owner-drawn ListView holding PlayListItem rows; grouping by album only works once ShowGroups
	/// has been set, since that setter is what assigns TrackGroup.
	/// </summary>
	public class PlayList : ListView
	{	
		/// <summary>
		/// One playlist row whose columns follow the Details array: track number, artist, album,
		/// title and length.
		/// </summary>
		public class PlayListItem : ListViewItem
		{
			/// <summary>
			/// Path of the audio file, used for database updates and saving.
			/// </summary>
			public string FileName;
			/// <summary>
			/// Keeps the raw column values, including the length in milliseconds, after column 4
			/// has been reformatted for display; Stats and the filter read this array rather than
			/// the cells.
			/// </summary>
			public string[] Details;
			/// <summary>
			/// Slot in the shuffle order; -1 marks an item that ShufflePlaylist has not placed yet.
			/// </summary>
			public int ShuffleIndex;
			
			public PlayListItem(string[] Details, string FileName)
				: base(Details)
			{
				this.Details = Details;
				this.FileName = FileName;

				ShuffleIndex = -1;
				// Details[4] must hold whole milliseconds here, or int.Parse throws.
				UpdateTrackTime();
			}
			
			/// <summary>
			/// Parses column 4 as milliseconds and replaces it with Duration text, so it may only
			/// run while the cell still holds a number; a second call on "01:05" would fail to
			/// parse.
			/// </summary>
			public void UpdateTrackTime()
			{
				this.SubItems[4].Text = Duration(int.Parse(this.SubItems[4].Text));
			}

		}
		
		/// <summary>
		/// Orders rows by their position in Items; it serves as the sorter while groups are shown
		/// and when a group is rebuilt after a drag.
		/// </summary>
		public class PlayListItemComparer : System.Collections.IComparer
		{
			public int Compare(object a, object b) {
				var ai = (PlayListItem)a;
				var bi = (PlayListItem)b;
				return ai.Index - bi.Index;
			}
		}
		
		/// <summary>
		/// The track that was set explicitly; the CurrentTrack property falls back to the selection
		/// when this is null.
		/// </summary>
		public PlayListItem _CurrentTrack;
		private bool _FollowCursor;
		private bool _Shuffle;
		private bool Reordering;
		/// <summary>
		/// Position of the dragged row within the selection, so the block lands with that row under
		/// the cursor.
		/// </summary>
		private int ReorderDiff;
		private ListViewItem ReorderItem;
		protected string _Filter = string.Empty;
		/// <summary>
		/// Full item list saved while a filter is set; null when no filter is active.
		/// </summary>
		protected List<PlayListItem> SearchCache;
		LVS_EX styles;

		/// <summary>
		/// Picks the group for an album name; it is AlbumTrackGroup or NoTrackGroup depending on
		/// ShowGroups, and null until that property is first set.
		/// </summary>
		Func<string, ListViewGroup> TrackGroup;
		/// <summary>
		/// Only AddTrackWithGrouping checks this flag; the other add paths always call TrackGroup.
		/// </summary>
		public bool UseGroups = true;
		
		/// <summary>
		/// List-view window messages used by SetExStyles to read and write the extended style bits.
		/// </summary>
		public enum LVM : int {
			LVM_FIRST  = 0x1000,
			LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST+55,
			LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST+54,
		}
		
		public enum LVS_EX : int {
			LVS_EX_BORDERSELECT = 0x00008000,
			LVS_EX_CHECKBOXES = 0x00000004,
			// The following flag sets the entire list view to double-buffered drawing.
			LVS_EX_DOUBLEBUFFER = 0x00010000,
			LVS_EX_FLATSB = 0x00000100,
			LVS_EX_FULLROWSELECT = 0x00000020,
			LVS_EX_GRIDLINES = 0x00000001,
			LVS_EX_HEADERDRAGDROP = 0x00000010,
			LVS_EX_HIDELABELS = 0x00020000,
			LVS_EX_INFOTIP = 0x00000400,
			LVS_EX_LABELTIP = 0x00004000,
			LVS_EX_MULTIWORKAREAS = 0x00002000,
			LVS_EX_ONECLICKACTIVATE = 0x00000040,
			LVS_EX_REGIONAL = 0x00000200,
			LVS_EX_SIMPLESELECT = 0x00100000,
			LVS_EX_SINGLEROW = 0x00040000,
			LVS_EX_SNAPTOGRID = 0x00080000,
			LVS_EX_SUBITEMIMAGES = 0x00000002,
			LVS_EX_TRACKSELECT = 0x00000008,
			LVS_EX_TWOCLICKACTIVATE = 0x00000080,
			LVS_EX_UNDERLINECOLD = 0x00001000,
			LVS_EX_UNDERLINEHOT = 0x00000800,
		}

		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int SendMessage(IntPtr handle, int messg, int wparam, int lparam);
		/// <summary>
		/// Native wildcard matcher used by the filter.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("aPlayerFunctions")]
		private static extern bool WildMatch(string Pattern, string String);

		// EVENTS /////////////////////////
		public virtual event Action<PlayListItem> PlayTrack;
		/// <summary>
		/// Progress text and a number: a percentage while a folder scan runs, or -1 and -2 as the
		/// other callers here pass them.
		/// </summary>
		public event Action<string, int> Status;
		public event Action<PlayList, int> DoneAddingFiles;
		///////////////////////////////////
		
		public PlayList(string Name)
		{
			// Reading Handle inside SetExStyles creates the native window, so the style bits can
			// be applied before any other setup.
			SetExStyles();
			Columns.AddRange(NewPlaylistColumns());
			Dock = DockStyle.Fill;
			FullRowSelect = true;
			HeaderStyle = ColumnHeaderStyle.Nonclickable;
			HideSelection = false;
			AllowColumnReorder = true;
			Location = new Point(3, 3);
			Size = new Size(1, 1);
			UseCompatibleStateImageBehavior = false;
			View = View.Details;
			// Owner drawing is turned on so OnDrawItem can paint alternating row colours; headers
			// and items still use the default drawing.
			OwnerDraw = true;
			DoubleBuffered = true;
			SmallImageList = frmMain.Images;
			AllowDrop = true;
			this.Name = Name;
			ItemDrag += new ItemDragEventHandler(listPlaylist_ItemDrag);
			DragEnter += new DragEventHandler(listPlaylist_DragEnter);
			DragLeave += new EventHandler(listPlaylist_DragLeave);
			DragDrop += new DragEventHandler(listPlaylist_DragDrop);
			DragOver += new DragEventHandler(listPlaylist_DragOver);
			DoubleClick += new EventHandler(listPlaylist_DoubleClick);
			Invalidated += new InvalidateEventHandler(listPlaylist_Invalidated);
			// These are static events, so Dispose must detach them again.
			FmodSystem.StoppedTrack += FmodSystem_StoppedTrack;
			FmodSystem.PausedTrack += FmodSystem_PausedTrack;
			FmodSystem.LoadedTrack += FmodSystem_LoadedTrack;
		}
		
		public void Clear()
		{
			// Going through the setter clears the old track's icon before the rows vanish.
			CurrentTrack = null;
			Items.Clear();
		}
			
		/// <summary>
		/// Sums the raw millisecond lengths from Details, e.g. 65000 and 125000 give "2 tracks
		/// (03:10)".
		/// </summary>
		public string Stats()
		{
			int TracksCount = 0;
			int TotalDuration = 0;
			foreach (PlayListItem t in Items) {
				TotalDuration += int.Parse(t.Details[4]);
				TracksCount++;
			}
			return TracksCount + " tracks (" + Duration(TotalDuration) + ")";
		}
		
		/// <summary>
		/// Turns milliseconds into mm:ss, adding an hours field only when one is needed: 65000
		/// gives "01:05", 3725000 gives "01:02:05".
		/// </summary>
		public static string Duration(int Milliseconds)
		{
			TimeSpan span = new TimeSpan(0,0,0,0, Milliseconds);
			if (span.Hours == 0) {
				return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
			} else {
				return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
			}
		}
		
		/// <summary>
		/// Runs on the UI thread; a single supported file is added at once, while any other path, a
		/// folder or an unsupported file, is handed to a background scan.
		/// </summary>
		public void AddFromPath(string srcPath)
		{
			if (InvokeRequired) {
				Invoke(new Action<string>(this.AddFromPath), srcPath);
				return;
			}
			
			FileUtil FU = new FileUtil(srcPath);
			
			if (FU.IsFile() && FileBrowser.Supported(srcPath)) {
				AddTrackWithGrouping(srcPath, TrackInfo(srcPath));
				return;
			}
			
			System.ComponentModel.BackgroundWorker BackgroundWorker = new System.ComponentModel.BackgroundWorker();
			BackgroundWorker.WorkerReportsProgress = true;
			BackgroundWorker.ProgressChanged += CreatePlaylist_ProgressChanged;
			BackgroundWorker.RunWorkerCompleted += CreatePlaylist_RunWorkerCompleted;
			BackgroundWorker.DoWork += CreatePlaylist_DoWork;
			BackgroundWorker.RunWorkerAsync(FU);
		}
		
		/// <summary>
		/// Adds a row without assigning a group, then gives it a shuffle slot when shuffle is on.
		/// </summary>
		public void AddTrack(string Path, string[] Info)
		{
			Items.Add(new PlayListItem(Info, Path));
			if (this.Shuffle) {
				ShufflePlaylist();
			}
		}
		
		private void AddTracks(List<object[]> Tracks)
		{
			foreach (object[] Track in Tracks) {
				AddTrackWithGrouping((string)Track[0], (string[])Track[1]);
			}
		}
		
		/// <summary>
		/// The Items parameter hides the list's own Items, so the EnsureVisible below scrolls to
		/// the first added item, not the first row of the list.
		/// </summary>
		public void AddTracksFromItemList(PlayListItem[] Items)
		{
			BeginUpdate();
			this.Items.AddRange(Items);
			// Column widths are recomputed while updates are suspended, so the list repaints only
			// once.
			frmMain.AutoSizeColumns(this);
			
			if (Shuffle) {
				ShufflePlaylist();
			}
			
			if (Items.Length > 0) {
				Items[0].EnsureVisible();
			}
			
			EndUpdate();
			Status.Invoke("Created playlist: " + Stats(), -2);
		}

		/// <summary>
		/// Groups are set from the album column before the items enter the list.
		/// </summary>
		public void AddTracksFromItemListWithGrouping(PlayListItem[] Items)
		{
			foreach (PlayListItem Item in Items) {
				Item.Group = TrackGroup.Invoke(Item.SubItems[2].Text);
			}
			AddTracksFromItemList(Items);
		}
		
		public void AddTracksFromList(FileCollection.CollectionTrack[] Tracks)
		{
			PlayListItem[] Items = new PlayListItem[Tracks.Length];
			for (int i = 0; i < Tracks.Length; i++) {
				string FileName = Tracks[i].FileName;
				string[] Details = Tracks[i].Details;
				Items[i] = new PlayListItem(Details, FileName);
				// Details[2] is the album; it sets the group whatever UseGroups says.
				Items[i].Group = TrackGroup.Invoke(Details[2]);
			}
			
			AddTracksFromItemList(Items);
		}
		
		public void AddTrackWithGrouping(string Path, string[] Info)
		{
			PlayListItem Item = (PlayListItem)Items.Add(new PlayListItem(Info, Path));
			if (UseGroups) {
				Item.Group = TrackGroup.Invoke(Info[2]);
			}
			if (this.Shuffle) {
				ShufflePlaylist();
			}
		}
		
		/// <summary>
		/// Reuses the group keyed by the album name or creates one headed with the artist text; Add
		/// goes through Invoke because the background scan also calls this through TrackGroup.
		/// </summary>
		protected ListViewGroup AlbumTrackGroup(string Album)
		{
			ListViewGroup Group = Groups[Album];
			if (Group == null) {
				Group = (ListViewGroup)this.Invoke(new Func<string, string, ListViewGroup>(this.Groups.Add), Album, GetArtist(Album));
			}
			return Group;
		}
		
		/// <summary>
		/// Runs on the worker thread: builds the folder and file lists, sorts the paths, and makes
		/// an item for each supported file with its group set.
		/// </summary>
		private void CreatePlaylist_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)sender;
			FileUtil FileUtil = (FileUtil)e.Argument;
			
			FileUtil.BuildFolderList();
			FileUtil.BuildFileList();
			FileUtil.FileList.Sort();
			
			List<PlayListItem> NewItems = new List<PlayListItem>();

			for (int i = 0, FileCount = FileUtil.FileList.Count; i < FileCount; i++) {
				string fileName = FileUtil.FileList[i];
				if (FileBrowser.Supported(fileName)) {
					var item = new PlayListItem(TrackInfo(fileName), fileName);
					item.Group = TrackGroup.Invoke(item.SubItems[2].Text);
					NewItems.Add(item);
				}
				
				// The percentage is taken before the step counts, so it runs from 0 up to just
				// under 100, e.g. 4 files report 0, 25, 50 and 75.
				double percentage = (double)i / FileCount * 100;
				worker.ReportProgress((int)percentage);
			}

			// The count of added tracks travels to RunWorkerCompleted, which passes it to
			// DoneAddingFiles.
			e.Result = NewItems.Count;
			
			// ListView items may only be added on the UI thread, so the batch is added through
			// Invoke.
			Invoke(new Action<PlayListItem[]>(this.Items.AddRange), new object[] { NewItems.ToArray() });
		}
		
		private void CreatePlaylist_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			Status.Invoke("Creating playlist", e.ProgressPercentage);
		}
		
		/// <summary>
		/// Runs after DoWork, once the items are in the list, so shuffling here sees every new
		/// track.
		/// </summary>
		private void CreatePlaylist_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			Status.Invoke("Creating playlist", -1);
			BeginUpdate();
			frmMain.AutoSizeColumns(this);
			if (Shuffle) {
				ShufflePlaylist();
			}
			EndUpdate();
			DoneAddingFiles?.Invoke(this, (int)e.Result);
		}
		
		public void CropSelected()
		{
			// Items are gone through from the end, so a removal does not shift the ones still ahead.
			for (int i = Items.Count - 1; i >= 0; i--) {
				if (!Items[i].Selected) {
					Items[i].Remove();
				}
			}
		}
		
		private void DoneDragDrop()
		{
			Reordering = false;
		}
		
		/// <summary>
		/// Copies the first four cell texts (number, artist, album, title), leaving out the length.
		/// </summary>
		public string[] FileInfo(PlayListItem Track)
		{
			string[] Details = new string[4];
			
			for (int i = 0; i <= 3; i++) {
				Details[i] = Track.SubItems[i].Text;
			}
			
			return Details;
		}
		
		/// <summary>
		/// Sets icon 1 on the row that matches the given current item and clears the icon on any
		/// other row.
		/// </summary>
		private void FixIcon(PlayListItem CurrentItem, PlayListItem Item)
		{
			if (CurrentItem == Item) {
				Item.ImageIndex = 1;
			} else {
				Item.ImageIndex = -1;
			}
		}

		/// <summary>
		/// Marks the current track as playing (icon 0) when this list is the active one; for any
		/// other list a current track still present keeps icon 2.
		/// </summary>
		private void FmodSystem_LoadedTrack()
		{
			if (this.InvokeRequired) {
				this.Invoke(new frmMain.NoArgsHandler(FmodSystem_LoadedTrack));
				return;
			}

			var track = CurrentTrack;

			// An active playlist emptied while its track loads has no track to mark.
			if (frmMain._ActivePlaylist == this && track != null) {
				
				// "00:00" is what a zero-millisecond length shows; the real length reported by the
				// player is then stored in the cell, reformatted and written back to tabTracks.
				if (track.SubItems[4].Text == "00:00") {
					track.SubItems[4].Text = frmMain.CurrentTrackLength.ToString();
					track.UpdateTrackTime();
					SqlCommand.Exec("UPDATE tabTracks SET [Length] = " + frmMain.CurrentTrackLength.ToString() + " WHERE Path = '" + Database.SqlSafe(track.FileName) + "'");
				}
				
				track.ImageIndex = 0;
				track.EnsureVisible();
				Invalidate();
			} else {
				if (track != null && Items.Contains(track)) {
					track.ImageIndex = 2;
				}
			}
		}
		
		/// <summary>
		/// Icon 1 while paused and 0 once playback resumes, only in the active list and only for a
		/// track still in Items.
		/// </summary>
		private void FmodSystem_PausedTrack()
		{
			PlayListItem track = CurrentTrack;
			
			if (track != null && frmMain._ActivePlaylist == this && Items.Contains(track)) {
				track.ImageIndex = FmodSystem.Pause ? 1 : 0;
				Invalidate();
			}
		}

		private void FmodSystem_StoppedTrack()
		{
			PlayListItem track = CurrentTrack;

			if (frmMain._ActivePlaylist == this && track != null && Items.Contains(track)) {
				track.ImageIndex = 2;
				Invalidate();
			}
		}

		/// <summary>
		/// Builds the group header from the album's artists: none gives the album name alone, one
		/// gives "Artist - Album", more than one gives "Various Artists - Album".
		/// </summary>
		private string GetArtist(string Album)
		{
			RecordSet Rs = new RecordSet ("SELECT tabArtists.Artist FROM tabAlbums INNER JOIN tabArtistAlbums ON tabAlbums.ID = tabArtistAlbums.Album INNER JOIN tabArtists ON tabArtistAlbums.Artist = tabArtists.ID WHERE (tabAlbums.Album = '" + Database.SqlSafe(Album) + "')");
			
			if (Rs.EOF) {
				return Album;
			} else {
				if (Rs.RecordCount > 1) {
					return "Various Artists - " + Album;
				} else {
					return Rs.FieldValue(0) + " - " + Album;
				}
			}
		}
		
		/// <summary>
		/// Same fallback as the CurrentTrack getter: the explicit track, else the selection, else
		/// the first row.
		/// </summary>
		public PlayListItem GetCurrentTrack()
		{
			if (_CurrentTrack == null) {
				return SelectedTrack();
			}
			return _CurrentTrack;
		}

		/// <summary>
		/// Looks up the playlist by name; if there is none, inserts a row and calls itself once
		/// more to read the new ID.
		/// </summary>
		public int GetPlaylistID(string PlaylistName)
		{
			string n = Database.SqlSafe(PlaylistName);
			RecordSet r = new RecordSet("SELECT ID FROM tabPlaylists WHERE Name = '" + n + "';");
			if (!r.EOF) {
				return Convert.ToInt32(r.FieldValue(0));
			} else {
				SqlCommand.Exec("INSERT INTO tabPlaylists (Name) VALUES ('" + n + "');");
				return GetPlaylistID(PlaylistName);
			}
		}
		
		/// <summary>
		/// Picks a row with equal chance and makes it the current track; null on an empty list.
		/// </summary>
		public virtual PlayListItem GetRandomTrack()
		{
			if (Items.Count > 0) {
				var Item = (PlayListItem)Items[new Random().Next(Items.Count)];
				CurrentTrack = Item;
				return Item;
			}
			return null;
		}
		
		private List<PlayListItem> GetShuffleOrder()
		{
			// The tracks now in the list sorted by ShuffleIndex, so the slots of removed or
			// filtered-out tracks are closed up.
			List<PlayListItem> Order = new List<PlayListItem>(Items.Count);
			foreach (PlayListItem Item in Items) {
				Order.Add(Item);
			}
			Order.Sort((a, b) => a.ShuffleIndex - b.ShuffleIndex);
			return Order;
		}
		
		/// <summary>
		/// Matches case-insensitively anywhere in the joined Details; they are joined with no
		/// separator, so a filter can span two fields, e.g. artist "ab" and album "cd" match "bc".
		/// </summary>
		protected bool ListItemMatches(PlayListItem Item)
		{
			return WildMatch("*" + _Filter.ToLower() + "*", string.Join(string.Empty, Item.Details).ToLower());
		}
		
		/// <summary>
		/// Counts from the end of the list: Index 1 plays the last row and Index equal to Count
		/// plays the first.
		/// </summary>
		public void PlayFromIndex(int Index)
		{
			var item = (PlayListItem)Items[Items.Count - Index];
			item.EnsureVisible();
			PlayTrack.Invoke(item);
		}
		
		protected virtual void listPlaylist_DoubleClick(object sender, EventArgs e)
		{
			if (Items.Count > 0) {
				try {
					// With no selection, SelectedItems[0] throws ArgumentOutOfRangeException, and
					// the first track is taken instead.
					CurrentTrack = (PlayListItem)SelectedItems[0];
				} catch (ArgumentOutOfRangeException) {
					CurrentTrack = SelectedTrack();
				}
				// PlayTrack gets SelectedTrack(), which may differ from the CurrentTrack just set
				// when a track outside the selection was current.
				PlayTrack.Invoke(SelectedTrack());
			}
		}
		
		/// <summary>
		/// Dropped files are added path by path; string data names the source panel whose selection
		/// gets added. The "ReorderTracks" string of an in-list drag matches no case, so that drop
		/// adds nothing.
		/// </summary>
		public virtual void listPlaylist_DragDrop(object sender, DragEventArgs e)
		{
			foreach (string f in e.Data.GetFormats()) {
				object objData = e.Data.GetData(f);
				
				if (f == "FileDrop") {
					foreach (string s in (string[])objData) {
						this.AddFromPath(s);
					}
					frmMain.AutoSizeColumns(this);
				} else {
					string str = null;
					// Data that is not a string throws InvalidCastException here, leaving str null
					// so that format is skipped.
					try {
						str = (string)objData;
					} catch (Exception) {
					}

					if (str != null) {
						switch (str) {
							case "FileBrowser":
								AddFromPath(frmMain.FilesBrowser.GetSelected());
								return;
							case "Collection":
								frmMain.FilesCollection.AddToPlaylist(this, frmMain.FilesCollection.treeCollection.SelectedNode);
								return;
							case "SimilarArtists":
								AddTracksFromList(FileCollection.GetTracksFromCriteria("tabTracks.Artist = " + frmMain.ArtistsBrowser.SelectedItems[0].Tag));
								return;
							case "Collection+SearchDialog":
								AddTracksFromList(FileCollection.GetTracksFromCriteria(frmMain.CollectionSearch.GetQuery()));
								return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Finds the dragged row's position among the selected rows, e.g. rows 3, 5 and 7 selected
		/// and row 5 dragged gives ReorderDiff 1.
		/// </summary>
		private void CalculateReorderDiff()
		{
			int i = 0;
			foreach (ListViewItem item in SelectedItems) {
				if (item == ReorderItem) {
					ReorderDiff = i;
					break; 
				} else {
					i++;
				}
			}
		}
		
		/// <summary>
		/// Offers Copy for strings, shell item lists and file drops; any other data keeps the
		/// effect it came with.
		/// </summary>
		private void listPlaylist_DragEnter(object sender, DragEventArgs e)
		{
			int i = 0;
			while (i <= e.Data.GetFormats().Length - 1) {
				string s = e.Data.GetFormats()[i];
				if (s != null) {
					if (s == "System.String" | s == "Shell IDList Array" | s == "FileDrop") {
						e.Effect = DragDropEffects.Copy;
						return;
					}
				}
				i += 1;
			}
		}
		
		private void listPlaylist_DragLeave(object sender, EventArgs e)
		{
			DoneDragDrop();
		}
		
		/// <summary>
		/// While reordering, moves the selected block so the dragged row sits on the hovered row.
		/// The block starts at hover index minus ReorderDiff and must fit in the list: with 10
		/// rows, 3 selected and ReorderDiff 1, hovering row 9 gives 9+3-1 = 11, not below 11, so
		/// nothing moves, while row 8 moves the block to start at 7.
		/// </summary>
		private void listPlaylist_DragOver(object sender, DragEventArgs e)
		{
			if (Reordering) {
				e.Effect = DragDropEffects.Move;
				Point clientpoint = this.PointToClient(new Point(e.X, e.Y));
				var hoveredItem = (PlayListItem)GetItemAt(clientpoint.X, clientpoint.Y);
				if (hoveredItem != null && hoveredItem.Index != (SelectedItems[0].Index + ReorderDiff)) {
					int index = hoveredItem.Index;
					if ((index + SelectedItems.Count - ReorderDiff < Items.Count + 1) & (index - ReorderDiff >= 0)) {
						BeginUpdate();
						PlayListItem[] ListItemArray = new PlayListItem[SelectedItems.Count];

						for (int i = 0; i < ListItemArray.Length; i++) {
							ListItemArray[i] = (PlayListItem)SelectedItems[i];
						}

						// The rows are copied out first because removing and reinserting them
						// would change SelectedItems while it is being read.
						SelectedItems.Clear();
						ListViewGroup oldGroup = null;
						foreach (PlayListItem MoveItem in ListItemArray) {
							MoveItem.Remove();
							Items.Insert(index - ReorderDiff, MoveItem);
							// Moved rows join the hovered row's group, or one made from its album
							// when it has none.
							MoveItem.Group = hoveredItem.Group != null ? hoveredItem.Group : TrackGroup(hoveredItem.Details[2]);
							// When the block crosses into another group, the drag offset is
							// recomputed and the new group is re-sorted so its rows follow their
							// new Items order.
							if (oldGroup != MoveItem.Group) {
								if(oldGroup != null) {
									Console.WriteLine(oldGroup.Name);
									CalculateReorderDiff();
									SortGroupItemsByIndex(MoveItem.Group);
								}
								oldGroup = MoveItem.Group;
							}
							MoveItem.Selected = true;
							index++;
						}
						
						if(ListItemArray[0].Group != null) {
							SortGroupItemsByIndex(ListItemArray[0].Group);
						}
						EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// A group lists its rows in the order they joined it, so it is emptied and refilled in
		/// Index order to match their positions in Items.
		/// </summary>
		private static void SortGroupItemsByIndex(ListViewGroup group)
		{
			ListViewItem[] items = new ListViewItem[group.Items.Count];
			for (int i = 0; i < group.Items.Count; i++) {
				items[i] = group.Items[i];
			}
			Array.Sort(items, new PlayListItemComparer());
			while (group.Items.Count > 0) {
				ListViewItem item = group.Items[0];
				item.Group = null;
				if (group.Items.Count > 0) {
					group.Items.RemoveAt(0);
				}
			}
			foreach (ListViewItem item in items) {
				group.Items.Add(item);
			}
		}

		/// <summary>
		/// The double-buffer bit is ORed back in on every invalidation, so the style stays set.
		/// </summary>
		private void listPlaylist_Invalidated(object sender, InvalidateEventArgs e)
		{
		    SetExStyles(LVS_EX.LVS_EX_DOUBLEBUFFER);
		}

		protected virtual void listPlaylist_ItemDrag(object sender, ItemDragEventArgs e)
		{
			Reordering = true;
			ReorderItem = (ListViewItem)e.Item;
			CalculateReorderDiff();
			DoDragDrop("ReorderTracks", DragDropEffects.Move);
			// A drop inside the list raises no DragLeave: the reorder ends when the drag does.
			DoneDragDrop();
		}
		
		/// <summary>
		/// Column order matches the Details array built by ReadFileInfo.
		/// </summary>
		private ColumnHeader[] NewPlaylistColumns()
		{
			ColumnHeader colHeader1 = new ColumnHeader();
			ColumnHeader colHeader2 = new ColumnHeader();
			ColumnHeader colHeader3 = new ColumnHeader();
			ColumnHeader colHeader4 = new ColumnHeader();
			ColumnHeader colHeader5 = new ColumnHeader();
			colHeader1.Text = "#";
			colHeader2.Text = "Artist";
			colHeader3.Text = "Album";
			colHeader4.Text = "Title";
			colHeader5.Text = "Length";
			return new ColumnHeader[]{ colHeader1, colHeader2, colHeader3, colHeader4, colHeader5 };
		}

		/// <summary>
		/// Steps back one row from the selection (FollowCursor) or from the current track, wrapping
		/// from the first row to the last; in shuffle mode it steps back through the shuffle order.
		/// </summary>
		public PlayListItem LastTrack()
		{
			if (Items.Count > 0) {
				if (Shuffle) {
					return LastRandom();
				} else {
					int i;
					if (FollowCursor) {
						i = SelectedIndices.Count > 0 ? SelectedIndices[0] : 0;
					} else {
						i = CurrentTrack != null ? CurrentTrack.Index : 0;
					}
					
					if (i > 0) {
						i -= 1;
					} else {
						i = Items.Count - 1;
					}
					return (PlayListItem)Items[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Steps back in shuffle order; with no current track, or one first in the order or no
		/// longer listed, it wraps to the last position.
		/// </summary>
		private PlayListItem LastRandom()
		{
			if (Items.Count > 0) {
				List<PlayListItem> Order = GetShuffleOrder();
				int i;
				if (CurrentTrack == null) {
					i = Items.Count - 1;
				} else if (Order.IndexOf(CurrentTrack) > 0) {
					i = Order.IndexOf(CurrentTrack) - 1;
				} else {
					i = Items.Count - 1;
				}
				return Order[i];
			}
			return null;
		}
		
		/// <summary>
		/// Steps forward from the selection or the current track, wrapping from the last row to the
		/// first; with no current track i starts at -1, so the first row is returned.
		/// </summary>
		public PlayListItem NextTrack()
		{
			if (Items.Count > 0) {
				if (Shuffle) {
					return NextRandom();
				} else {
					int i;
					if (FollowCursor) {
						i = SelectedIndices.Count > 0 ? SelectedIndices[0] : 0;
					} else {
						i = CurrentTrack != null ? CurrentTrack.Index : -1;
					}
					if (i < Items.Count - 1) {
						i += 1;
					} else {
						i = 0;
					}
					return (PlayListItem)Items[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Steps forward in shuffle order; a current track no longer listed gives IndexOf -1, so
		/// the first position is returned.
		/// </summary>
		private PlayListItem NextRandom()
		{
			if (Items.Count > 0) {
				List<PlayListItem> Order = GetShuffleOrder();
				int i;
				if (CurrentTrack == null) {
					i = 0;
				} else if (Order.IndexOf(CurrentTrack) < Items.Count - 1) {
					i = Order.IndexOf(CurrentTrack) + 1;
				} else {
					i = 0;
				}
				return Order[i];
			}
			return null;
		}
		
		/// <summary>
		/// Group picker used while groups are hidden: every row gets no group.
		/// </summary>
		protected ListViewGroup NoTrackGroup(string Album)
		{
			return null;
		}
		
		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			// OwnerDraw is on, so headers must ask for default drawing to appear at all.
			e.DrawDefault = true;
		}
		
		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
			// Even rows are drawn in ControlLight and odd rows in the list's own colour.
			// Under Mono setting BackColor repaints the item, so it is set only when it changes.
			Color Back = e.Item.Index % 2 == 0 ? Color.FromKnownColor(KnownColor.ControlLight) : this.BackColor; // Alternate background color
			if (e.Item.BackColor != Back) {
				e.Item.BackColor = Back;
			}
		}
		
		/// <summary>
		/// Reads the tags of a file; the length is written as a number string, which
		/// UpdateTrackTime and Stats read as milliseconds.
		/// </summary>
		public static string[] ReadFileInfo(string srcFile)
		{
			var tags = new TagLibWrapper(srcFile);
			return new string[] { tags.Track, tags.Artist, tags.Album, tags.Title, tags.Length.ToString() };
		}
		
		public void RemoveSelected()
		{
			foreach (PlayListItem Item in SelectedItems) {
				Item.Remove();
			}
		}
		
		public void SavePlaylist()
		{
			// The playlist ID is fetched by the control's Name, creating the playlist row if it is
			// missing.
			int PlaylistID = GetPlaylistID(this.Name);
			// While a filter is set Items holds only the matches: clearing it puts the whole list back.
			Filter = string.Empty;
			foreach (PlayListItem Item in Items) {
				// Each row is stored with its current position in the list as its index.
				SqlCommand.Exec("INSERT INTO tabPlaylistItems (Playlist, [Index], Path) VALUES (" + PlaylistID + ", " + Item.Index + ", '" + Database.SqlSafe(Item.FileName) + "')");
			}
		}
		
		/// <summary>
		/// First selected row, else the first row, else null for an empty list.
		/// </summary>
		public virtual PlayListItem SelectedTrack()
		{
			if (SelectedIndices.Count > 0) {
				return (PlayListItem)SelectedItems[0];
			} else {
				if (Items.Count > 0) {
					return (PlayListItem)Items[0];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Reads the current extended styles and writes them back with double buffering and border
		/// select ORed in, so bits already set stay set.
		/// </summary>
		public void SetExStyles()
		{
			styles = (LVS_EX)SendMessage(this.Handle, (int)LVM.LVM_GETEXTENDEDLISTVIEWSTYLE, 0, 0);
			styles |= LVS_EX.LVS_EX_DOUBLEBUFFER | LVS_EX.LVS_EX_BORDERSELECT;
			SendMessage(this.Handle, (int)LVM.LVM_SETEXTENDEDLISTVIEWSTYLE, 0, (int)styles);
		}
		
		public void SetExStyles(LVS_EX exStyle)
		{
			styles = (LVS_EX)SendMessage(this.Handle, (int)LVM.LVM_GETEXTENDEDLISTVIEWSTYLE, 0, 0);
			styles |= exStyle;
			SendMessage(this.Handle, (int)LVM.LVM_SETEXTENDEDLISTVIEWSTYLE, 0, (int)styles);
		}
		
		/// <summary>
		/// Gives each item with ShuffleIndex -1 one of the highest slots and shuffles only those
		/// slots among the new items, leaving earlier items' order in place. With 5 items of which
		/// 2 are new, those two get slots 3 and 4 and may swap.
		/// </summary>
		private void ShufflePlaylist()
		{
			List<PlayListItem> Items = new List<PlayListItem>(this.Items.Count);
			for (int i = 0; i < this.Items.Count; i++) {
				Items.Add((PlayListItem)this.Items[i]);
			}
			
			// Array with all the items that are not shuffled yet
			var NotShuffled = Items.FindAll(ItemNotShuffled).ToArray();
	
			// Set the shuffle index of those items
			for (int i = 0; i < NotShuffled.Length; i++) {
				NotShuffled[i].ShuffleIndex = Items.Count - NotShuffled.Length + i;
			}

			// Generate a new set of random numbers and assign them to the
			// items sequentially
			var randomNumToUse = new Random();
			int Remaining = NotShuffled.Length;
			// Each pass swaps the last unplaced slot with a random one at or before it, so every
			// ordering of the new slots is equally likely.
			while (Remaining > 0) {
				int RandomNum = randomNumToUse.Next(Remaining);
				//Decrement the counter
				Remaining -= 1;

				int ShuffleIndex = NotShuffled[Remaining].ShuffleIndex;
				NotShuffled[Remaining].ShuffleIndex = NotShuffled[RandomNum].ShuffleIndex;
				NotShuffled[RandomNum].ShuffleIndex = ShuffleIndex;
			}
		}
		
		private bool ItemNotShuffled(PlayListItem Item)
		{
			return Item.ShuffleIndex == -1;
		}
		
		/// <summary>
		/// Uses the tag data cached in Database.Files when the path is there, else reads the file's
		/// tags.
		/// </summary>
		private static string[] TrackInfo(string srcFile)
		{
			if (!Database.Files.TryGetValue(srcFile, out var info))
				return ReadFileInfo(srcFile);
			return info;
		}

		public virtual PlayListItem CurrentTrack {
			get {
				if (_CurrentTrack is null) {
					return SelectedTrack();
				}
				return _CurrentTrack;
			}
			set {
				// The old track loses its icon only if it is still in the list.
				if (_CurrentTrack != null && Items.Contains(_CurrentTrack)) {
					_CurrentTrack.ImageIndex = -1;
				}
				if (FollowCursor) {
					// The whole selection moves to the new track: a row the user clicked would
					// otherwise stay first in the selection that Next and Previous start from.
					SelectedItems.Clear();
					_CurrentTrack = value;
					if (_CurrentTrack != null) {
						_CurrentTrack.Selected = true;
					}
				} else {
					_CurrentTrack = value;
				}
			}
		}		
		
		protected override void Dispose(bool disposing)
		{
			// The player events are static, so without this a disposed list would stay referenced
			// and keep getting callbacks.
			FmodSystem.StoppedTrack -= FmodSystem_StoppedTrack;
			FmodSystem.PausedTrack -= FmodSystem_PausedTrack;
			FmodSystem.LoadedTrack -= FmodSystem_LoadedTrack;
			base.Dispose(disposing);
		}		
		
		/// <summary>
		/// Has only a setter: a non-empty value shows the matching subset of the saved full list,
		/// and an empty one puts the full list back.
		/// </summary>
		public virtual string Filter {
			set {
				// Filtering an empty list does nothing; a list emptied by a filter still takes a new
				// filter or its clearing.
				if (Items.Count == 0 && SearchCache == null) {
					return;
				}
				
				if (value != _Filter) {
					BeginUpdate();
					_Filter = value;
					// Clearing the filter puts back the full list that was saved when filtering
					// began.
					if (value == string.Empty) {
						if (SearchCache != null) {
							Items.Clear();
							Items.AddRange(SearchCache.ToArray());
							if (CurrentTrack != null && Items.Contains(CurrentTrack)) {
								CurrentTrack.EnsureVisible();
							}
							SearchCache = null;
						}
					} else {
						if (SearchCache == null) {
							// Backup items
							SearchCache = new List<PlayListItem>(Items.Count);
							foreach (PlayListItem item in Items) {
								// Icons are cleared on the saved items; the player handlers below
								// set the current one again.
								item.ImageIndex = -1;
								SearchCache.Add(item);
							}
						}
						Items.Clear();
						Items.AddRange(SearchCache.FindAll(ListItemMatches).ToArray());
					}
					// Re-runs the matching player handler so the current track's icon matches the
					// playback state in the rebuilt list.
					if (FmodSystem.IsPlaying) {
						FmodSystem_LoadedTrack();
					} else {
						FmodSystem_StoppedTrack();
					}
					// Groups are assigned again for every shown row, since the rows were just
					// added back to the list.
					foreach (PlayListItem Item in Items) {
						Item.Group = TrackGroup(Item.Details[2]);
					}
					EndUpdate();
				}
			}
		}
		
		public bool FollowCursor {
			get { return _FollowCursor; }
			set {
				_FollowCursor = value;
				if (_FollowCursor) {
					SelectedItems.Clear();
					// CurrentTrack falls back to the selection or the first item; an empty list has
					// none.
					if (CurrentTrack != null) {
						CurrentTrack.Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Hides the base property so that switching groups on also sets the Index sorter and the
		/// album picker, and gives ungrouped rows a group; switching off leaves existing groups on
		/// rows.
		/// </summary>
		new public bool ShowGroups {
			get { return base.ShowGroups; }
			set {
				base.ShowGroups = value;
				if (!VirtualMode) {
					BeginUpdate();
					if (ShowGroups) {
						ListViewItemSorter = new PlayListItemComparer();
						TrackGroup = AlbumTrackGroup;
						foreach (PlayListItem Item in Items) {
							if (Item.Group == null) {
								Item.Group = TrackGroup(Item.SubItems[2].Text);
							}
						}
					} else {
						ListViewItemSorter = null;
						TrackGroup = NoTrackGroup;						
					}
					EndUpdate();
				}
			}
		}
		
		/// <summary>
		/// Turning shuffle on places only unshuffled items; turning it off keeps every
		/// ShuffleIndex, so turning it on again reuses the earlier order.
		/// </summary>
		public virtual bool Shuffle {
			get { return _Shuffle; }
			set {
				_Shuffle = value;
				if (_Shuffle) {
					ShufflePlaylist();
				}
			}
		}
	}
}
