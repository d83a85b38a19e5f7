/*
 * Turns the four search boxes into the SQL condition GetQuery returns and the playlist name
 * GetTitle returns. The Add button raises AddToPlaylist with that condition. The drag handle
 * carries only a marker string, so a drop target has to read the criteria from this control when
 * the drop happens. Both actions do nothing while every box is blank.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// Search criteria for the collection: the button adds the matching tracks to the current
    /// playlist, and dragging the handle onto a playlist tab makes a playlist of them.
    /// </summary>
    public class SearchCollection : UserControl
    {
        public delegate void AddToPlaylistHandler(string Query);

        public event AddToPlaylistHandler AddToPlaylist;

        /// <summary>
        /// The column each field is matched against, in the order of GetFields.
        /// </summary>
        private static readonly string[] FieldColumns =
            { "tabArtists.Artist", "tabAlbums.Album", "tabTracks.Title", "tabGenres.Genre" };

        public SearchCollection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order must match FieldColumns, because GetQuery pairs each box with the column at
        /// the same index.
        /// </summary>
        private TextBox[] GetFields()
        {
            return new TextBox[] { textArtist, textAlbum, textTitle, textGenre };
        }

        /// <summary>
        /// The criteria for FileCollection.GetTracksFromCriteria: a LIKE match for each non-empty
        /// field, joined with AND. Empty when every field is empty.
        /// </summary>
        public string GetQuery()
        {
            List<string> Criteria = new List<string>();
            TextBox[] Fields = GetFields();

            for (int i = 0; i < Fields.Length; i++)
            {
                if (Fields[i].Text.Trim() != string.Empty)
                {
                    // Boxes holding " Beck " and "Rock" give "tabArtists.Artist LIKE '%Beck%'" and
                    // "tabGenres.Genre LIKE '%Rock%'". SqlSafe turns O'Brien into O''Brien.
                    Criteria.Add(FieldColumns[i] + " LIKE '%" + Database.SqlSafe(Fields[i].Text.Trim()) + "%'");
                }
            }

            // With no criteria, joining the empty list gives an empty string, which is what the
            // click and drag handlers test for.
            return string.Join(" AND ", Criteria.ToArray());
        }

        /// <summary>
        /// The name of a playlist made by a drop: the non-empty field values joined.
        /// </summary>
        public string GetTitle()
        {
            List<string> Values = new List<string>();

            foreach (TextBox Field in GetFields())
            {
                if (Field.Text.Trim() != string.Empty)
                {
                    Values.Add(Field.Text.Trim());
                }
            }

            // Artist "Beck" and Genre "Rock" with the other boxes blank give "Beck - Rock".
            return string.Join(" - ", Values.ToArray());
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (GetQuery() != string.Empty)
            {
                AddToPlaylist(GetQuery());
            }
        }

        private void labelDrag_MouseDown(object sender, MouseEventArgs e)
        {
            // Blank criteria start no drag, so a drop never arrives with an empty query.
            if (GetQuery() != string.Empty)
            {
                DoDragDrop("Collection+SearchDialog", DragDropEffects.Copy);
            }
        }

        private void InitializeComponent()
        {
            this.labelArtist = new System.Windows.Forms.Label();
            this.textArtist = new System.Windows.Forms.TextBox();
            this.labelAlbum = new System.Windows.Forms.Label();
            this.textAlbum = new System.Windows.Forms.TextBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.textTitle = new System.Windows.Forms.TextBox();
            this.labelGenre = new System.Windows.Forms.Label();
            this.textGenre = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.labelDrag = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelArtist
            // 
            this.labelArtist.AutoSize = true;
            this.labelArtist.Location = new System.Drawing.Point(3, 6);
            this.labelArtist.Name = "labelArtist";
            this.labelArtist.Size = new System.Drawing.Size(45, 13);
            this.labelArtist.Text = "Artist";
            // 
            // textArtist
            // 
            this.textArtist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textArtist.Location = new System.Drawing.Point(50, 3);
            this.textArtist.Name = "textArtist";
            this.textArtist.Size = new System.Drawing.Size(147, 20);
            this.textArtist.TabIndex = 0;
            // 
            // labelAlbum
            // 
            this.labelAlbum.AutoSize = true;
            this.labelAlbum.Location = new System.Drawing.Point(3, 32);
            this.labelAlbum.Name = "labelAlbum";
            this.labelAlbum.Size = new System.Drawing.Size(45, 13);
            this.labelAlbum.Text = "Album";
            // 
            // textAlbum
            // 
            this.textAlbum.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textAlbum.Location = new System.Drawing.Point(50, 29);
            this.textAlbum.Name = "textAlbum";
            this.textAlbum.Size = new System.Drawing.Size(147, 20);
            this.textAlbum.TabIndex = 1;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(3, 58);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(45, 13);
            this.labelTitle.Text = "Title";
            // 
            // textTitle
            // 
            this.textTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textTitle.Location = new System.Drawing.Point(50, 55);
            this.textTitle.Name = "textTitle";
            this.textTitle.Size = new System.Drawing.Size(147, 20);
            this.textTitle.TabIndex = 2;
            // 
            // labelGenre
            // 
            this.labelGenre.AutoSize = true;
            this.labelGenre.Location = new System.Drawing.Point(3, 84);
            this.labelGenre.Name = "labelGenre";
            this.labelGenre.Size = new System.Drawing.Size(45, 13);
            this.labelGenre.Text = "Genre";
            // 
            // textGenre
            // 
            this.textGenre.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textGenre.Location = new System.Drawing.Point(50, 81);
            this.textGenre.Name = "textGenre";
            this.textGenre.Size = new System.Drawing.Size(147, 20);
            this.textGenre.TabIndex = 3;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Location = new System.Drawing.Point(97, 107);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(100, 23);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "Add to playlist";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // labelDrag
            // 
            this.labelDrag.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelDrag.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.labelDrag.Location = new System.Drawing.Point(3, 107);
            this.labelDrag.Name = "labelDrag";
            this.labelDrag.Size = new System.Drawing.Size(88, 23);
            this.labelDrag.Text = "Drag to a tab";
            this.labelDrag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelDrag.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelDrag_MouseDown);
            // 
            // SearchCollection
            // 
            this.Controls.Add(this.labelArtist);
            this.Controls.Add(this.textArtist);
            this.Controls.Add(this.labelAlbum);
            this.Controls.Add(this.textAlbum);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.textTitle);
            this.Controls.Add(this.labelGenre);
            this.Controls.Add(this.textGenre);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.labelDrag);
            this.Name = "SearchCollection";
            this.Size = new System.Drawing.Size(200, 135);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelArtist;
        private System.Windows.Forms.TextBox textArtist;
        private System.Windows.Forms.Label labelAlbum;
        private System.Windows.Forms.TextBox textAlbum;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TextBox textTitle;
        private System.Windows.Forms.Label labelGenre;
        private System.Windows.Forms.TextBox textGenre;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Label labelDrag;
    }
}
