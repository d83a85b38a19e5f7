using System;
using System.Drawing;
using System.Windows.Forms;
using aPlayer2.Properties;

namespace aPlayer2
{
    /// <summary>
    /// The reverb: the presets are listed in FmodSystem.GetReverbPreset's order, so the list index
    /// is the preset ID.
    /// </summary>
    public class frmReverb : Form
    {
        private CheckBox checkEnabled;
        private ListBox listPresets;

        public frmReverb()
        {
            this.InitializeComponent();
            // Selected while the box is still unchecked, so the saved preset (-1 = none) is not
            // applied again.
            this.listPresets.SelectedIndex = Settings.Default.Reverb;
            // FmodSystem is not called here: the reverb exists only after its first enable.
            this.checkEnabled.Checked = FmodSystem.ReverbEnabled;
            this.listPresets.Enabled = this.checkEnabled.Checked;
        }

        private void checkEnabled_Click(object sender, EventArgs e)
        {
            // Click fires after the box has toggled, so Checked holds the new state.
            this.listPresets.Enabled = this.checkEnabled.Checked;
            FmodSystem.EnableReverb(this.checkEnabled.Checked);
        }

        private void listPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ApplyReverbPreset fails until the reverb is created; GetReverbPreset saves the ID.
            if (this.checkEnabled.Checked && this.listPresets.SelectedIndex > -1)
            {
                FmodSystem.ApplyReverbPreset(FmodSystem.GetReverbPreset(this.listPresets.SelectedIndex));
            }
        }

        private void InitializeComponent()
        {
            this.checkEnabled = new CheckBox();
            this.listPresets = new ListBox();
            base.SuspendLayout();
            this.checkEnabled.AutoSize = true;
            this.checkEnabled.Location = new Point(12, 10);
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.TabIndex = 0;
            this.checkEnabled.Text = "Enabled";
            this.checkEnabled.UseVisualStyleBackColor = true;
            this.checkEnabled.Click += new EventHandler(this.checkEnabled_Click);
            this.listPresets.IntegralHeight = false;
            this.listPresets.Items.AddRange(new object[] {
                "Alley", "Arena", "Auditorium", "Bathroom", "Carpetted Hallway", "Cave", "City",
                "Concert Hall", "Dizzy", "Drugged", "Forest", "Hallway", "Hangar", "Living Room",
                "Mountains", "Padded Cell", "Parking Lot", "Plain", "Psychotic", "Quarry", "Room",
                "Sewer Pipe", "Stone Corridor", "Stone Room", "Underwater"});
            this.listPresets.Location = new Point(12, 38);
            this.listPresets.Name = "listPresets";
            this.listPresets.Size = new Size(180, 220);
            this.listPresets.TabIndex = 1;
            this.listPresets.SelectedIndexChanged += new EventHandler(this.listPresets_SelectedIndexChanged);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(204, 270);
            base.Controls.Add(this.listPresets);
            base.Controls.Add(this.checkEnabled);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmReverb";
            this.Text = "Reverb";
            base.TopMost = true;
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
