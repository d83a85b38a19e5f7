using System;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// Lists the collection's artists that have tracks. Each item's Tag is the artist's ID in
    /// tabArtists, which the "SimilarArtists" drops read as "tabTracks.Artist = Tag".
    /// </summary>
    public class ArtistBrowser : ListView
    {
        public event Action<string> SearchForArtist;

        /// <summary>
        /// Arguments are message and percent, and -1 means loading finished.
        /// </summary>
        public event Action<string, int> Status;

        public ArtistBrowser()
        {
            this.Columns.Add("Artist");
            this.Dock = DockStyle.Fill;
            this.FullRowSelect = true;
            this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.HideSelection = false;
            this.MultiSelect = false;
            this.Name = "listArtists";
            this.View = View.Details;
        }

        /// <summary>
        /// Reloads the artist list from the database.
        /// </summary>
        new public void Update()
        {
            Status("Loading artists", 0);
            Items.Clear();

            RecordSet rs = new RecordSet("SELECT tabArtists.ID, tabArtists.Artist FROM tabArtists" +
                " WHERE tabArtists.ID IN (SELECT tabTracks.Artist FROM tabTracks)" +
                " ORDER BY tabArtists.Artist");

            BeginUpdate();
            while (!rs.EOF)
            {
                ListViewItem Item = new ListViewItem((string)rs.FieldValue(1));
                Item.Tag = rs.FieldValue(0);
                Items.Add(Item);
                rs.MoveNext();
            }
            EndUpdate();

            frmMain.AutoSizeColumns(this);
            Status("Loading artists", -1);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            if (SelectedItems.Count > 0)
            {
                SearchForArtist(SelectedItems[0].Text);
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            this.DoDragDrop("SimilarArtists", DragDropEffects.Copy);
        }
    }
}
