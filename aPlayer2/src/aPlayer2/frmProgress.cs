/*
 * Shows a scan's progress: UpdateProgress, fed by a ProgressChanged event, puts the percentage and
 * the UserState file name into the bar and labels and closes the window at 100, while Cancel
 * raises CancelProcess before closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// Shows a collection scan's progress. Closing the window leaves the scan running; Cancel
    /// stops it.
    /// </summary>
    public class frmProgress : Form
    {
        public event frmMain.NoArgsHandler CancelProcess;

        private Button buttonCancel;
        private Label labelFile;
        private Label labelPercent;
        private ProgressBar progressBar;

        public frmProgress()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Attached to the scan's ProgressChanged: the percent done and, in UserState, the file.
        /// </summary>
        public void UpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException for a percentage outside the
            // bar's default range of 0 to 100.
            this.progressBar.Value = e.ProgressPercentage;
            this.labelPercent.Text = e.ProgressPercentage + "%";
            // UserState must be a string or null; any other type throws InvalidCastException.
            this.labelFile.Text = (string)e.UserState;
            // The scan's last report is 100.
            if (e.ProgressPercentage == 100) { this.Close(); }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (CancelProcess != null) { CancelProcess(); }
            this.Close();
        }

        private void InitializeComponent()
        {
            this.labelFile = new Label();
            this.progressBar = new ProgressBar();
            this.labelPercent = new Label();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.labelFile.AutoEllipsis = true;
            this.labelFile.Location = new Point(12, 12);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new Size(336, 16);
            this.labelFile.TabIndex = 0;
            this.progressBar.Location = new Point(12, 34);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(336, 23);
            this.progressBar.TabIndex = 1;
            this.labelPercent.Location = new Point(12, 68);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new Size(60, 16);
            this.labelPercent.TabIndex = 2;
            this.labelPercent.Text = "0%";
            this.buttonCancel.Location = new Point(273, 63);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(360, 96);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.labelPercent);
            base.Controls.Add(this.progressBar);
            base.Controls.Add(this.labelFile);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmProgress";
            this.Text = "Updating collection";
            base.ResumeLayout(false);
        }
    }
}
