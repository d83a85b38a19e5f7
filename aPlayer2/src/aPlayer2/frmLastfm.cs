/*
 * Shows the Last.fm enabled flag, user name and password from Settings when created, and writes
 * the three back whenever the window closes. There is no cancel: whatever the boxes hold at
 * closing is kept.
 */
using System;
using System.Windows.Forms;
using aPlayer2.Properties;

namespace aPlayer2
{
    /// <summary>
    /// The Last.fm settings. They are stored when the window closes, before FormClosed, where
    /// frmMain rereads them; like the other settings windows it leaves saving to frmMain.
    /// </summary>
    public class frmLastfm : Form
    {
        private CheckBox checkEnabled;
        private Label labelUser;
        private Label labelPassword;
        private TextBox textUser;
        private TextBox textPassword;

        public frmLastfm()
        {
            InitializeComponent();

            checkEnabled.Checked = Settings.Default.LastFmEnabled;
            textUser.Text = Settings.Default.LastFmUser;
            textPassword.Text = Settings.Default.LastFmPass;
        }

        /// <summary>
        /// Runs on every close, whatever closes the window, and writes all three values even when
        /// none changed.
        /// </summary>
        private void frmLastfm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.Default.LastFmEnabled = checkEnabled.Checked;
            Settings.Default.LastFmUser = textUser.Text;
            Settings.Default.LastFmPass = textPassword.Text;
        }

        private void InitializeComponent()
        {
            this.checkEnabled = new System.Windows.Forms.CheckBox();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textUser = new System.Windows.Forms.TextBox();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // checkEnabled
            // 
            this.checkEnabled.AutoSize = true;
            this.checkEnabled.Location = new System.Drawing.Point(12, 12);
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.Size = new System.Drawing.Size(65, 17);
            this.checkEnabled.TabIndex = 0;
            this.checkEnabled.Text = "Enabled";
            this.checkEnabled.UseVisualStyleBackColor = true;
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(12, 42);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(61, 13);
            this.labelUser.TabIndex = 1;
            this.labelUser.Text = "User name:";
            // 
            // textUser
            // 
            this.textUser.Location = new System.Drawing.Point(85, 39);
            this.textUser.Name = "textUser";
            this.textUser.Size = new System.Drawing.Size(150, 20);
            this.textUser.TabIndex = 2;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(12, 68);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(56, 13);
            this.labelPassword.TabIndex = 3;
            this.labelPassword.Text = "Password:";
            // 
            // textPassword
            // 
            this.textPassword.Location = new System.Drawing.Point(85, 65);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new System.Drawing.Size(150, 20);
            this.textPassword.TabIndex = 4;
            this.textPassword.UseSystemPasswordChar = true;
            // 
            // frmLastfm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 97);
            this.Controls.Add(this.checkEnabled);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.textUser);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textPassword);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLastfm";
            this.Text = "Last FM";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmLastfm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
