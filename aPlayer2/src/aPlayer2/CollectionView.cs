/*
 * Shows the music collection as a virtual-mode list whose rows come from AllItems, file-name and
 * detail pairs that Refresh loads from the whole database or from the current collection criteria.
 * Without a filter, Cache is a prefix of AllItems that the CacheVirtualItems handler turns into
 * rows on demand. With a filter, RunFilter builds SearchCache once with a row for every entry and
 * sets Cache to its matches. RetrieveVirtualItem serves rows from Cache, so list indices, selected
 * indices and Cache positions line up. Refresh must run first, since AllItems and Cache are null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace aPlayer2
{
    class CollectionView : PlayList
    {
        KeyValuePair<string, string[]>[] AllItems;
        /// <summary>
        /// TopIndex and BottomIndex hold the last window the list asked to cache, and both are -1
        /// before the first request.
        /// </summary>
        int BottomIndex;
        /// <summary>
        /// Holds the built rows in list order, and list indices index into it directly.
        /// </summary>
        List<PlayListItem> Cache;
        int TopIndex;
        Action<PlayListItem> PlayTrackHandlers;

        /// <summary>
        /// Subscribers are stored in PlayTrackHandlers, which is invoked when a row is
        /// double-clicked.
        /// </summary>
        public override event Action<PlayListItem> PlayTrack
        {
            add { PlayTrackHandlers += value; }
            remove { PlayTrackHandlers -= value; }
        }

        public CollectionView()
            : base("Collection")
        {
            TopIndex = -1;
            BottomIndex = -1;
            this.AllowDrop = false;
            // In virtual mode the list holds no items itself and asks RetrieveVirtualItem for each
            // row it draws.
            VirtualMode = true;

            CacheVirtualItems += listPlaylist_CacheVirtualItems;
            RetrieveVirtualItem += listPlaylist_RetrieveVirtualItem;
        }

        /// <summary>
        /// Overrides the base drag handler with no action.
        /// </summary>
        protected override void listPlaylist_ItemDrag(object sender, ItemDragEventArgs e)
        {

        }

        public PlayListItem[] GetAllItems()
        {
            uint i = 0;
            PlayListItem[] items;
            // SearchCache is non-null only while a filter is active, so in that case only the
            // matching rows are returned. Every returned item is a new PlayListItem, never a row
            // shown in the list.
            if (SearchCache != null)
            {
                items = new PlayListItem[Cache.Count];
                foreach (PlayListItem item in Cache)
                {
                    // Mono's ListViewItem.Clone makes a plain ListViewItem, so the copy is built.
                    items[i] = new PlayListItem(item.Details, item.FileName);
                    i++;
                }
            }
            else
            {
                items = new PlayListItem[AllItems.Length];
                foreach (KeyValuePair<string, string[]> item in AllItems)
                {
                    items[i] = new PlayListItem(item.Value, item.Key);
                    i++;
                }
            }
            return items;
        }

        PlayListItem GetItem(int Index)
        {
            KeyValuePair<string, string[]> pair = AllItems[Index];
            PlayListItem item = new PlayListItem(pair.Value, pair.Key);
            // ImageIndex 0 marks the row whose file name equals the current track's, and -1 clears
            // the marker.
            item.ImageIndex = (((_CurrentTrack != null) && (item.FileName == _CurrentTrack.FileName)) ? 0 : -1);
            return item;
        }

        public override PlayListItem GetRandomTrack()
        {
            if (AllItems.Length <= 0)
                return null;

            int row;
            if (_Filter.Equals(string.Empty))
                row = new Random().Next(AllItems.Length);
            else
                row = new Random().Next(Cache.Count);

            // Rows are built lazily, so the cache may stop short of row. It is filled up to row
            // plus the current window size, or to the last row. Example: window 10..40 gives
            // difference 30, so row = 500 requests 470..530 and rows up to 530 are built.
            if (row >= Cache.Count)
            {
                int difference = BottomIndex - TopIndex;
                listPlaylist_CacheVirtualItems(this, new CacheVirtualItemsEventArgs(row - difference, Math.Min(row + difference, AllItems.Length - 1)));
            }

            PlayListItem track = Cache[row];

            // The chosen row becomes the current track and is scrolled into view.
            CurrentTrack = track;
            EnsureVisible(row);
            return track;
        }

        public PlayListItem[] GetSelectedItems()
        {
            PlayListItem[] items = new PlayListItem[this.SelectedIndices.Count];
            int i = 0;
            foreach (int index in this.SelectedIndices)
            {
                // Selected indices are list positions, which are also Cache positions, and copies
                // are returned.
                items[i] = new PlayListItem(Cache[index].Details, Cache[index].FileName);
                i++;
            }
            return items;
        }

        void listPlaylist_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            TopIndex = e.StartIndex;
            BottomIndex = e.EndIndex;

            // Rows are appended from Cache.Count up to EndIndex, so Cache stays a contiguous
            // prefix. For example, Cache.Count 5 and EndIndex 8 build rows 5 through 8.
            if (BottomIndex >= Cache.Count)
                for (int i = Cache.Count; i <= BottomIndex; i++)
                    Cache.Add(GetItem(i));
        }

        protected override void listPlaylist_DoubleClick(object sender, EventArgs e)
        {
            if (Cache.Count > 0)
            {
                // Playing channels are freed before the first selected row becomes current and the
                // PlayTrack subscribers receive it.
                FmodSystem.FreeChannels();
                CurrentTrack = Cache[SelectedIndices[0]];
                PlayTrackHandlers.Invoke(CurrentTrack);
            }
        }

        public override void listPlaylist_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first FileDrop format is used. Its paths go to the collection, and this
            // view is not changed here.
            foreach (string format in e.Data.GetFormats())
            {
                if (format == "FileDrop")
                {
                    string[] data = (String[]) e.Data.GetData(format);
                    
                    foreach (string path in data)
                        frmMain.FilesCollection.AddFromPath(path);
                    break;
                }
            }
        }

        void listPlaylist_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (Cache != null && e.ItemIndex < Cache.Count && Cache.Count > 0)
                e.Item = Cache[e.ItemIndex];
            else
            {
                // A row that is not yet cached is shown blank with five empty or zero fields, and
                // TopIndex moves down to it.
                e.Item = new PlayListItem(new string[] { "", "", "", "", "0" }, "");
                if (e.ItemIndex < TopIndex)
                    TopIndex = e.ItemIndex;
            }
        }
        public override void Refresh()
        {
            Dictionary<string, string[]> items;
            string criteria = FileCollection.GetCriteria();
            if (criteria.Equals(string.Empty))
                items = Database.Files;
            else
            {
                items = new Dictionary<string, string[]>();
                foreach (FileCollection.CollectionTrack track in FileCollection.GetTracksFromCriteria(criteria))
                    items.Add(track.FileName, track.Details);
            }

            // The pairs are copied into an array so rows can be fetched by position.
            AllItems = new KeyValuePair<string, string[]>[items.Count];
            int i = 0;
            foreach (KeyValuePair<string, string[]> item in items)
            {
                AllItems[i] = item;
                i++;
            }

            Cache = new List<PlayListItem>(AllItems.Length);
            if ((!_Filter.Equals(string.Empty)))
            {
                // SearchCache is cleared so RunFilter rebuilds it from the new entries before
                // matching.
                SearchCache = null;
                RunFilter();
                return;
            }

            // Mono sizes the columns of a virtual list from its first row, so that row is built
            // before the columns are sized.
            if (AllItems.Length > 0)
                Cache.Add(GetItem(0));

            BeginUpdate();
            // The list size covers every entry, and rows beyond the first are built later as the
            // list requests them.
            VirtualListSize = AllItems.Length;

            frmMain.AutoSizeColumns(this);
            EndUpdate();
        }

        void RunFilter()
        {
            BeginUpdate();
            // SearchCache is built only once per Refresh, or after the filter is cleared. Later
            // filter changes reuse it and only rerun the match.
            if (SearchCache == null)
            {
                SearchCache = new List<PlayListItem>(AllItems.Length);

                foreach (KeyValuePair<string, string[]> item in AllItems)
                {
                    PlayListItem cacheItem = new PlayListItem(item.Value, item.Key);
                    cacheItem.ImageIndex = (((_CurrentTrack != null) && (cacheItem.FileName == _CurrentTrack.FileName)) ? 0 : -1);
                    SearchCache.Add(cacheItem);
                }
            }

            // Cache becomes the matching rows, so the list shows only those.
            Cache = SearchCache.FindAll(ListItemMatches);
            this.VirtualListSize = Cache.Count;

            frmMain.AutoSizeColumns(this);
            EndUpdate();
        }
        public override PlayListItem SelectedTrack()
        {
            // When following the cursor or when nothing is current, the first selected row is
            // chosen. Failing that the first row is chosen, or null is returned when the list is
            // empty.
            if (FollowCursor || (_CurrentTrack == null))
            {
                if (SelectedIndices.Count > 0)
                    CurrentTrack = Cache[SelectedIndices[0]];
                else if (Cache.Count > 0)
                    CurrentTrack = Cache[0];
                else
                    return null;
                CurrentTrack.Selected = true;
            }
            return CurrentTrack;
        }

        public override PlayListItem CurrentTrack
        {
            get
            {
                return base.CurrentTrack;
            }
            set
            {
                // The old track's marker is cleared only if that row is still in Cache. The new
                // track's marker is not set here.
                if (_CurrentTrack != null && Cache.Contains(_CurrentTrack))
                        _CurrentTrack.ImageIndex = -1;
                
                _CurrentTrack = value;
            }
        }

        public override string Filter
        {
            set
            {
                // The text is lowercased and wrapped in wildcards, e.g. "Abc" becomes "*abc*", and
                // an empty text stays empty. A null value throws.
                if (value != string.Empty)
                    value = "*" + value.ToLower() + "*";
                // Nothing happens when the wrapped text equals the current filter. Clearing the
                // filter restores the unfiltered view, and any other text reruns the match.
                if (_Filter != value)
                {
                    _Filter = value;
                    if (_Filter == string.Empty)
                    {
                        BeginUpdate();
                        Cache = new List<PlayListItem>();
                        // As in Refresh, the first row is built before the columns are sized.
                        if (AllItems.Length > 0)
                            Cache.Add(GetItem(0));
                        // SearchCache is dropped so the next non-empty filter rebuilds it from
                        // AllItems.
                        SearchCache = null;
                        VirtualListSize = AllItems.Length;

                        frmMain.AutoSizeColumns(this);
                        EndUpdate();
                        return;
                    }
                    RunFilter();
                }
            }
        }

        public override bool Shuffle
        {
            get
            { 
                // Shuffle always reads false, and assigning it has no effect.
                return false; 
            }
            set
            {
            }
        }
    }
}
