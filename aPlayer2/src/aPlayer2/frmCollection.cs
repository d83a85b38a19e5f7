/*
 * Keeps a list of folder paths for a collection scan. A path is typed into the text box or picked
 * with the folder dialog, and Add appends it only when the folder exists. Remove drops the
 * selected entry. Scan copies the list into an array, raises ScanCollection with it and closes the
 * window, so subscribers must attach before the user presses Scan.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// Puts together the folders to scan into the collection; Scan hands them to ScanCollection.
    /// </summary>
    public class frmCollection : Form
    {
        public delegate void StringArrayHandler(string[] Value);

        /// <summary>
        /// Raised by Scan with the listed folders, just before the window closes.
        /// </summary>
        public event StringArrayHandler ScanCollection;

        private Button buttonAdd;
        private Button buttonBrowse;
        private Button buttonRemove;
        private Button buttonScan;
        private FolderBrowserDialog folderBrowser;
        private ListBox listFolders;
        private TextBox textPath;

        public frmCollection()
        {
            this.InitializeComponent();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // An empty path or a folder that does not exist adds nothing.
            if (Directory.Exists(this.textPath.Text))
            {
                // There is no duplicate check, so adding the same folder twice lists it twice and
                // passes it twice to ScanCollection.
                this.listFolders.Items.Add(this.textPath.Text);
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (this.folderBrowser.ShowDialog() == DialogResult.OK)
            {
                this.textPath.Text = this.folderBrowser.SelectedPath;
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so Remove then does nothing.
            if (this.listFolders.SelectedIndex > -1)
            {
                this.listFolders.Items.RemoveAt(this.listFolders.SelectedIndex);
            }
        }

        private void buttonScan_Click(object sender, EventArgs e)
        {
            string[] Folders = new string[this.listFolders.Items.Count];
            // The copy keeps the list's order; with no folders listed, subscribers still get an
            // empty array.
            this.listFolders.Items.CopyTo(Folders, 0);
            if (ScanCollection != null) { ScanCollection(Folders); }
            this.Close();
        }

        private void InitializeComponent()
        {
            this.textPath = new TextBox();
            this.buttonBrowse = new Button();
            this.listFolders = new ListBox();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.buttonScan = new Button();
            this.folderBrowser = new FolderBrowserDialog();
            base.SuspendLayout();
            this.textPath.Location = new Point(12, 12);
            this.textPath.Name = "textPath";
            this.textPath.Size = new Size(255, 20);
            this.textPath.TabIndex = 0;
            this.buttonBrowse.Location = new Point(273, 10);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(75, 23);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.listFolders.IntegralHeight = false;
            this.listFolders.Location = new Point(12, 41);
            this.listFolders.Name = "listFolders";
            this.listFolders.Size = new Size(255, 167);
            this.listFolders.TabIndex = 4;
            this.buttonAdd.Location = new Point(273, 41);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(75, 23);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            this.buttonRemove.Location = new Point(273, 70);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(75, 23);
            this.buttonRemove.TabIndex = 3;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.buttonScan.Location = new Point(273, 185);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new Size(75, 23);
            this.buttonScan.TabIndex = 5;
            this.buttonScan.Text = "Scan";
            this.buttonScan.UseVisualStyleBackColor = true;
            this.buttonScan.Click += new EventHandler(this.buttonScan_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(360, 220);
            base.Controls.Add(this.buttonScan);
            base.Controls.Add(this.buttonRemove);
            base.Controls.Add(this.buttonAdd);
            base.Controls.Add(this.listFolders);
            base.Controls.Add(this.buttonBrowse);
            base.Controls.Add(this.textPath);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmCollection";
            this.Text = "Collection Paths";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
