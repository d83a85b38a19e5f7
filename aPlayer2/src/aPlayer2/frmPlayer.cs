/*
 * Forwards the compact player's button clicks to frmMain through events and shows frmMain's
 * current track text and time. A 500 ms timer copies CurrentTrackText and CurrentTrackTime into
 * the labels, and clicking the time label toggles frmMain's time format. Paths dropped on the
 * window or on either label go out through AddToPlaylist.
 */
using System;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// The compact player window: playback buttons, the current track's text and time, and a drop
    /// target for files and folders. frmMain handles its events and its closing.
    /// </summary>
    public class frmPlayer : Form
    {
        /// <summary>
        /// The click handlers raise these without a null check, so each needs a subscriber before
        /// its button is pressed; AddToPlaylist likewise needs one before anything is dropped.
        /// </summary>
        public event frmMain.NoArgsHandler Previous;
        public event frmMain.NoArgsHandler Play;
        public event frmMain.NoArgsHandler Stop;
        public event frmMain.NoArgsHandler Next;
        public event frmMain.NoArgsHandler Open;

        /// <summary>
        /// Raised with the paths of files or folders dropped on the window.
        /// </summary>
        public event Action<string[]> AddToPlaylist;

        public frmPlayer()
        {
            InitializeComponent();
            // Fills the labels at once instead of leaving them blank until the first tick, 500 ms
            // later.
            timerUpdate_Tick(this, EventArgs.Empty);
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            Previous();
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            Play();
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            Open();
        }

        private void labelTime_Click(object sender, EventArgs e)
        {
            // The new format shows on the next tick, up to 500 ms later.
            frmMain.ToggleTimeFormat();
        }

        /// <summary>
        /// frmMain's own timer recomputes the text and time; this only shows them.
        /// </summary>
        private void timerUpdate_Tick(object sender, EventArgs e)
        {
            labelTrack.Text = frmMain.CurrentTrackText;
            labelTime.Text = frmMain.CurrentTrackTime;
        }

        private void frmPlayer_DragEnter(object sender, DragEventArgs e)
        {
            // For any other data, Effect stays None, so the drop is refused and DragDrop does not
            // run.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void frmPlayer_DragDrop(object sender, DragEventArgs e)
        {
            string[] Paths = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (Paths != null)
            {
                // The paths go on unfiltered, so folders and files of any type are passed alike.
                AddToPlaylist(Paths);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two labels also get AllowDrop and the form's drag handlers, because a drop on a
        /// child control raises that control's events, not the form's.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonPrevious = new aPlayer2.CommandButton();
            this.buttonPlay = new aPlayer2.CommandButton();
            this.buttonStop = new aPlayer2.CommandButton();
            this.buttonNext = new aPlayer2.CommandButton();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.labelTrack = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.Caption = "9";
            this.buttonPrevious.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonPrevious.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPrevious.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonPrevious.Location = new System.Drawing.Point(5, 5);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(39, 30);
            this.buttonPrevious.TabIndex = 0;
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.Caption = "4";
            this.buttonPlay.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonPlay.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPlay.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonPlay.Location = new System.Drawing.Point(44, 5);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(39, 30);
            this.buttonPlay.TabIndex = 1;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Caption = "<";
            this.buttonStop.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonStop.BackColor = System.Drawing.SystemColors.Control;
            this.buttonStop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonStop.Location = new System.Drawing.Point(83, 5);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(39, 30);
            this.buttonStop.TabIndex = 2;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Caption = ":";
            this.buttonNext.Font = new System.Drawing.Font("Webdings", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonNext.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNext.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonNext.Location = new System.Drawing.Point(122, 5);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(39, 30);
            this.buttonNext.TabIndex = 3;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonOpen
            // 
            this.buttonOpen.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOpen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonOpen.Location = new System.Drawing.Point(166, 5);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(50, 30);
            this.buttonOpen.TabIndex = 4;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // labelTrack
            // 
            this.labelTrack.AllowDrop = true;
            this.labelTrack.AutoEllipsis = true;
            this.labelTrack.Location = new System.Drawing.Point(5, 40);
            this.labelTrack.Name = "labelTrack";
            this.labelTrack.Size = new System.Drawing.Size(276, 16);
            this.labelTrack.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragDrop);
            this.labelTrack.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragEnter);
            // 
            // labelTime
            // 
            this.labelTime.AllowDrop = true;
            this.labelTime.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.labelTime.Location = new System.Drawing.Point(221, 5);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(60, 30);
            this.labelTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelTime.Click += new System.EventHandler(this.labelTime_Click);
            this.labelTime.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragDrop);
            this.labelTime.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragEnter);
            // 
            // timerUpdate
            // 
            this.timerUpdate.Enabled = true;
            this.timerUpdate.Interval = 500;
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            // 
            // frmPlayer
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = global::aPlayer2.Properties.Settings.Default.BackColor;
            this.ClientSize = new System.Drawing.Size(286, 60);
            this.Controls.Add(this.buttonPrevious);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.labelTrack);
            this.Controls.Add(this.labelTime);
            this.ForeColor = global::aPlayer2.Properties.Settings.Default.ForeColor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "frmPlayer";
            this.Text = "aPlayer Player";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmPlayer_DragEnter);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private aPlayer2.CommandButton buttonPrevious;
        private aPlayer2.CommandButton buttonPlay;
        private aPlayer2.CommandButton buttonStop;
        private aPlayer2.CommandButton buttonNext;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Label labelTrack;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.Timer timerUpdate;
    }
}
