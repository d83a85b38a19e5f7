/*
 * Edits the high pass and low pass filter values and switches the filters on and off through
 * FmodSystem. The constructor loads the four values from Settings while the box is still
 * unchecked, then mirrors FmodSystem.FiltersEnabled. The check box both enables the four number
 * boxes and calls EnableFilters. Each number box forwards its value to SetFilter only while the
 * box is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using aPlayer2.Properties;

namespace aPlayer2
{
    /// <summary>
    /// The high pass and low pass filters: cutoff in Hz (10..22000) and resonance (1..10).
    /// </summary>
    public class frmFilters : Form
    {
        private CheckBox checkEnabled;
        private Label labelCutoff;
        private Label labelHighPass;
        private Label labelLowPass;
        private Label labelResonance;
        private NumericUpDown numericHighPassCut;
        private NumericUpDown numericHighPassRes;
        private NumericUpDown numericLowPassCut;
        private NumericUpDown numericLowPassRes;

        public frmFilters()
        {
            // This must run before the settings are applied, because it sets each box's Minimum
            // and Maximum. NumericUpDown throws ArgumentOutOfRangeException for a stored value
            // outside them, such as a cutoff of 5.
            this.InitializeComponent();
            // Set while the box is still unchecked, so the ValueChanged handlers pass nothing on.
            this.numericHighPassCut.Value = (decimal)Settings.Default.HighPassCut;
            this.numericHighPassRes.Value = (decimal)Settings.Default.HighPassRes;
            this.numericLowPassCut.Value = (decimal)Settings.Default.LowPassCut;
            this.numericLowPassRes.Value = (decimal)Settings.Default.LowPassRes;
            // FmodSystem is not called here: the filters exist only after their first enable.
            this.checkEnabled.Checked = FmodSystem.FiltersEnabled;
            // Setting Checked in code does not raise Click, so the number boxes are enabled or
            // disabled here directly.
            this.EnableControls();
        }

        private void checkEnabled_Click(object sender, EventArgs e)
        {
            // Click fires after the box has toggled, so Checked holds the new state.
            this.EnableControls();
            FmodSystem.EnableFilters(this.checkEnabled.Checked);
        }

        private void EnableControls()
        {
            this.numericHighPassCut.Enabled = this.checkEnabled.Checked;
            this.numericHighPassRes.Enabled = this.checkEnabled.Checked;
            this.numericLowPassCut.Enabled = this.checkEnabled.Checked;
            this.numericLowPassRes.Enabled = this.checkEnabled.Checked;
        }

        // SetFilter fails until the filters are created, so values pass on only while enabled.
        private void numericHighPassCut_ValueChanged(object sender, EventArgs e)
        {
            // Filter 0 is the high pass and 1 the low pass; cutoffs have no decimal places, so a
            // box showing 440 passes 440f.
            if (this.checkEnabled.Checked) { FmodSystem.SetFilter(0, (int)FMOD.FMOD_DSP_HIGHPASS.CUTOFF, (float)this.numericHighPassCut.Value); }
        }

        private void numericHighPassRes_ValueChanged(object sender, EventArgs e)
        {
            if (this.checkEnabled.Checked) { FmodSystem.SetFilter(0, (int)FMOD.FMOD_DSP_HIGHPASS.RESONANCE, (float)this.numericHighPassRes.Value); }
        }

        private void numericLowPassCut_ValueChanged(object sender, EventArgs e)
        {
            if (this.checkEnabled.Checked) { FmodSystem.SetFilter(1, (int)FMOD.FMOD_DSP_LOWPASS.CUTOFF, (float)this.numericLowPassCut.Value); }
        }

        private void numericLowPassRes_ValueChanged(object sender, EventArgs e)
        {
            if (this.checkEnabled.Checked) { FmodSystem.SetFilter(1, (int)FMOD.FMOD_DSP_LOWPASS.RESONANCE, (float)this.numericLowPassRes.Value); }
        }

        /// <summary>
        /// The four ValueChanged handlers are hooked up while checkEnabled is still unchecked, so
        /// the designer defaults set here (10 and 22000 Hz, resonance 1) reach no filter.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkEnabled = new CheckBox();
            this.labelCutoff = new Label();
            this.labelResonance = new Label();
            this.labelHighPass = new Label();
            this.labelLowPass = new Label();
            this.numericHighPassCut = new NumericUpDown();
            this.numericHighPassRes = new NumericUpDown();
            this.numericLowPassCut = new NumericUpDown();
            this.numericLowPassRes = new NumericUpDown();
            ((ISupportInitialize)this.numericHighPassCut).BeginInit();
            ((ISupportInitialize)this.numericHighPassRes).BeginInit();
            ((ISupportInitialize)this.numericLowPassCut).BeginInit();
            ((ISupportInitialize)this.numericLowPassRes).BeginInit();
            base.SuspendLayout();
            this.checkEnabled.AutoSize = true;
            this.checkEnabled.Location = new Point(12, 10);
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.TabIndex = 0;
            this.checkEnabled.Text = "Enabled";
            this.checkEnabled.UseVisualStyleBackColor = true;
            this.checkEnabled.Click += new EventHandler(this.checkEnabled_Click);
            this.labelCutoff.AutoSize = true;
            this.labelCutoff.Location = new Point(90, 40);
            this.labelCutoff.Name = "labelCutoff";
            this.labelCutoff.Text = "Cutoff (Hz)";
            this.labelResonance.AutoSize = true;
            this.labelResonance.Location = new Point(180, 40);
            this.labelResonance.Name = "labelResonance";
            this.labelResonance.Text = "Resonance";
            this.labelHighPass.AutoSize = true;
            this.labelHighPass.Location = new Point(12, 64);
            this.labelHighPass.Name = "labelHighPass";
            this.labelHighPass.Text = "High pass";
            this.labelLowPass.AutoSize = true;
            this.labelLowPass.Location = new Point(12, 94);
            this.labelLowPass.Name = "labelLowPass";
            this.labelLowPass.Text = "Low pass";
            this.numericHighPassCut.Increment = 10;
            this.numericHighPassCut.Location = new Point(90, 62);
            this.numericHighPassCut.Maximum = 22000;
            this.numericHighPassCut.Minimum = 10;
            this.numericHighPassCut.Name = "numericHighPassCut";
            this.numericHighPassCut.Size = new Size(80, 20);
            this.numericHighPassCut.TabIndex = 1;
            this.numericHighPassCut.Value = 10;
            this.numericHighPassCut.ValueChanged += new EventHandler(this.numericHighPassCut_ValueChanged);
            this.numericHighPassRes.DecimalPlaces = 1;
            this.numericHighPassRes.Increment = 0.1m;
            this.numericHighPassRes.Location = new Point(180, 62);
            this.numericHighPassRes.Maximum = 10;
            this.numericHighPassRes.Minimum = 1;
            this.numericHighPassRes.Name = "numericHighPassRes";
            this.numericHighPassRes.Size = new Size(70, 20);
            this.numericHighPassRes.TabIndex = 2;
            this.numericHighPassRes.Value = 1;
            this.numericHighPassRes.ValueChanged += new EventHandler(this.numericHighPassRes_ValueChanged);
            this.numericLowPassCut.Increment = 10;
            this.numericLowPassCut.Location = new Point(90, 92);
            this.numericLowPassCut.Maximum = 22000;
            this.numericLowPassCut.Minimum = 10;
            this.numericLowPassCut.Name = "numericLowPassCut";
            this.numericLowPassCut.Size = new Size(80, 20);
            this.numericLowPassCut.TabIndex = 3;
            this.numericLowPassCut.Value = 22000;
            this.numericLowPassCut.ValueChanged += new EventHandler(this.numericLowPassCut_ValueChanged);
            this.numericLowPassRes.DecimalPlaces = 1;
            this.numericLowPassRes.Increment = 0.1m;
            this.numericLowPassRes.Location = new Point(180, 92);
            this.numericLowPassRes.Maximum = 10;
            this.numericLowPassRes.Minimum = 1;
            this.numericLowPassRes.Name = "numericLowPassRes";
            this.numericLowPassRes.Size = new Size(70, 20);
            this.numericLowPassRes.TabIndex = 4;
            this.numericLowPassRes.Value = 1;
            this.numericLowPassRes.ValueChanged += new EventHandler(this.numericLowPassRes_ValueChanged);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(262, 124);
            base.Controls.Add(this.numericLowPassRes);
            base.Controls.Add(this.numericLowPassCut);
            base.Controls.Add(this.numericHighPassRes);
            base.Controls.Add(this.numericHighPassCut);
            base.Controls.Add(this.labelLowPass);
            base.Controls.Add(this.labelHighPass);
            base.Controls.Add(this.labelResonance);
            base.Controls.Add(this.labelCutoff);
            base.Controls.Add(this.checkEnabled);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmFilters";
            this.Text = "High/Low Pass";
            base.TopMost = true;
            ((ISupportInitialize)this.numericHighPassCut).EndInit();
            ((ISupportInitialize)this.numericHighPassRes).EndInit();
            ((ISupportInitialize)this.numericLowPassCut).EndInit();
            ((ISupportInitialize)this.numericLowPassRes).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
