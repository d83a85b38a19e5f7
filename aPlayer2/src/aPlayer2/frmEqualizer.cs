/*
 * Shows five equalizer bands as vertical sliders in a small tool window, pushes each slider change
 * to FmodSystem, and draws a curve preview of the slider positions. The constructor reads the
 * stored band gains and enabled flag from FmodSystem into the sliders and labels, then runs the
 * enable handler so the sliders and the engine agree. After that, each slider's Scroll handler,
 * the reset button and the enable box write to the engine and the saved settings. The slider Value
 * properties are the only state the labels and the curve read from, so each change ends with a
 * redraw request.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using aPlayer2.Properties;

namespace aPlayer2
{
    /// <summary>
    /// Slider value v in 0..100 maps to gain v / 50, so 50 means gain 1.0 and 100 means 2.0.
    /// </summary>
    public class frmEqualizer : Form
    {
        private Button buttonZero;
        private CheckBox checkEnabled;
        private Label label1;
        private Label label10;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        /// <summary>
        /// Drawn only in pictureBox1_Paint, from the current slider values; the Invalidate calls
        /// after each change trigger that redraw.
        /// </summary>
        private PictureBox pictureBox1;
        /// <summary>
        /// trackBar1 to trackBar5 pair with label6 to label10, which show their values, and with
        /// bands 1 to 5 of SetEqualizerBand; label1 to label5 are fixed captions under the sliders.
        /// </summary>
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.TrackBar trackBar2;
        private System.Windows.Forms.TrackBar trackBar3;
        private System.Windows.Forms.TrackBar trackBar4;
        private System.Windows.Forms.TrackBar trackBar5;

        public frmEqualizer()
        {
            // Must come first, because every control field is null until InitializeComponent
            // creates it.
            this.InitializeComponent();
            // Stored gains are scaled by 50 back to slider positions; a gain above 2.0 or below 0
            // gives a value outside 0..100, which TrackBar.Value rejects.
            var EqualizerBands = FmodSystem.GetEqualizerBands();
            // Truncation, not rounding: a gain of 0.999 becomes 49.
            float position = EqualizerBands[0] * 50f;
            this.trackBar1.Value = (int)position;
            this.label6.Text = this.trackBar1.Value.ToString();
            position = EqualizerBands[1] * 50f;
            this.trackBar2.Value = (int)position;
            this.label7.Text = this.trackBar2.Value.ToString();
            position = EqualizerBands[2] * 50f;
            this.trackBar3.Value = (int)position;
            this.label8.Text = this.trackBar3.Value.ToString();
            position = EqualizerBands[3] * 50f;
            this.trackBar4.Value = (int)position;
            this.label9.Text = this.trackBar4.Value.ToString();
            position = EqualizerBands[4] * 50f;
            this.trackBar5.Value = (int)position;
            this.label10.Text = this.trackBar5.Value.ToString();
            // The handler call below then copies this value into
            // Settings.Default.EqualizerEnabled.
            this.checkEnabled.Checked = FmodSystem.EqualizerEnabled;
            // Called directly so the slider enabled state and the engine match the stored setting,
            // because setting Checked in code does not raise Click.
            this.checkEnabled_Click(new object(), new EventArgs());
        }

        private void buttonZero_Click(object sender, EventArgs e)
        {
            // Reset does nothing while the equalizer is off, matching the disabled sliders.
            if (this.checkEnabled.Checked)
            {
                this.trackBar1.Value = 50;
                this.trackBar2.Value = 50;
                this.trackBar3.Value = 50;
                this.trackBar4.Value = 50;
                this.trackBar5.Value = 50;
                this.label6.Text = "50";
                this.label7.Text = "50";
                this.label8.Text = "50";
                this.label9.Text = "50";
                this.label10.Text = "50";
                // Band indices passed to SetEqualizerBand run 1..5, while GetEqualizerBands is
                // read with 0..4.
                for (int i = 1; i <= 5; i++)
                {
                    FmodSystem.SetEqualizerBand(i, 1f);
                }
                // Setting Value in code does not repaint the curve, so a redraw is requested once
                // after all five sliders change.
                this.pictureBox1.Invalidate();
            }
        }
        private void checkEnabled_Click(object sender, EventArgs e)
        {
            // Click fires after the CheckBox has toggled, so Checked already holds the new state
            // here.
            Settings.Default.EqualizerEnabled = this.checkEnabled.Checked;
            this.trackBar1.Enabled = this.checkEnabled.Checked;
            this.trackBar2.Enabled = this.checkEnabled.Checked;
            this.trackBar3.Enabled = this.checkEnabled.Checked;
            this.trackBar4.Enabled = this.checkEnabled.Checked;
            this.trackBar5.Enabled = this.checkEnabled.Checked;
            // Slider values are left as they are when the box is cleared, so only their Enabled
            // state changes.
            FmodSystem.EnableEqualizer(this.checkEnabled.Checked);
        }

        /// <summary>
        /// Every slider starts disabled with range 0 to 100, and label6 to label10 start empty; the
        /// constructor fills and enables them afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.trackBar2 = new System.Windows.Forms.TrackBar();
            this.trackBar3 = new System.Windows.Forms.TrackBar();
            this.trackBar4 = new System.Windows.Forms.TrackBar();
            this.trackBar5 = new System.Windows.Forms.TrackBar();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.pictureBox1 = new PictureBox();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.label10 = new Label();
            this.checkEnabled = new CheckBox();
            this.buttonZero = new Button();
            this.trackBar1.BeginInit();
            this.trackBar2.BeginInit();
            this.trackBar3.BeginInit();
            this.trackBar4.BeginInit();
            this.trackBar5.BeginInit();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            base.SuspendLayout();
            this.trackBar1.AutoSize = false;
            this.trackBar1.Enabled = false;
            this.trackBar1.Location = new Point(12, 48);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Orientation = Orientation.Vertical;
            this.trackBar1.Size = new Size(24, 85);
            this.trackBar1.TabIndex = 0;
            this.trackBar1.TickStyle = TickStyle.None;
            this.trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
            this.trackBar2.AutoSize = false;
            this.trackBar2.Enabled = false;
            this.trackBar2.Location = new Point(59, 48);
            this.trackBar2.Maximum = 100;
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.Orientation = Orientation.Vertical;
            this.trackBar2.Size = new Size(24, 85);
            this.trackBar2.TabIndex = 1;
            this.trackBar2.TickStyle = TickStyle.None;
            this.trackBar2.Scroll += new EventHandler(this.trackBar2_Scroll);
            this.trackBar3.AutoSize = false;
            this.trackBar3.Enabled = false;
            this.trackBar3.Location = new Point(107, 48);
            this.trackBar3.Maximum = 100;
            this.trackBar3.Name = "trackBar3";
            this.trackBar3.Orientation = Orientation.Vertical;
            this.trackBar3.Size = new Size(24, 85);
            this.trackBar3.TabIndex = 2;
            this.trackBar3.TickStyle = TickStyle.None;
            this.trackBar3.Scroll += new EventHandler(this.trackBar3_Scroll);
            this.trackBar4.AutoSize = false;
            this.trackBar4.Enabled = false;
            this.trackBar4.Location = new Point(154, 48);
            this.trackBar4.Maximum = 100;
            this.trackBar4.Name = "trackBar4";
            this.trackBar4.Orientation = Orientation.Vertical;
            this.trackBar4.Size = new Size(24, 85);
            this.trackBar4.TabIndex = 3;
            this.trackBar4.TickStyle = TickStyle.None;
            this.trackBar4.Scroll += new EventHandler(this.trackBar4_Scroll);
            this.trackBar5.AutoSize = false;
            this.trackBar5.Enabled = false;
            this.trackBar5.Location = new Point(204, 48);
            this.trackBar5.Maximum = 100;
            this.trackBar5.Name = "trackBar5";
            this.trackBar5.Orientation = Orientation.Vertical;
            this.trackBar5.Size = new Size(24, 85);
            this.trackBar5.TabIndex = 4;
            this.trackBar5.TickStyle = TickStyle.None;
            this.trackBar5.Scroll += new EventHandler(this.trackBar5_Scroll);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 139);
            this.label1.Name = "label1";
            this.label1.Size = new Size(42, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "1000hz";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(51, 139);
            this.label2.Name = "label2";
            this.label2.Size = new Size(42, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "2000hz";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(99, 139);
            this.label3.Name = "label3";
            this.label3.Size = new Size(42, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "4000hz";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(147, 139);
            this.label4.Name = "label4";
            this.label4.Size = new Size(42, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "8000hz";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(195, 139);
            this.label5.Name = "label5";
            this.label5.Size = new Size(48, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "16000hz";
            this.pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            this.pictureBox1.Location = new Point(7, 167);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(235, 95);
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            this.label6.Location = new Point(3, 32);
            this.label6.Name = "label6";
            this.label6.Size = new Size(42, 13);
            this.label6.TabIndex = 11;
            this.label6.TextAlign = ContentAlignment.MiddleCenter;
            this.label7.Location = new Point(47, 32);
            this.label7.Name = "label7";
            this.label7.Size = new Size(42, 13);
            this.label7.TabIndex = 12;
            this.label7.TextAlign = ContentAlignment.MiddleCenter;
            this.label8.Location = new Point(95, 32);
            this.label8.Name = "label8";
            this.label8.Size = new Size(42, 13);
            this.label8.TabIndex = 13;
            this.label8.TextAlign = ContentAlignment.MiddleCenter;
            this.label9.Location = new Point(142, 32);
            this.label9.Name = "label9";
            this.label9.Size = new Size(42, 13);
            this.label9.TabIndex = 14;
            this.label9.TextAlign = ContentAlignment.MiddleCenter;
            this.label10.Location = new Point(192, 32);
            this.label10.Name = "label10";
            this.label10.Size = new Size(42, 13);
            this.label10.TabIndex = 15;
            this.label10.TextAlign = ContentAlignment.MiddleCenter;
            this.checkEnabled.AutoSize = true;
            this.checkEnabled.Location = new Point(10, 10);
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.Size = new Size(65, 17);
            this.checkEnabled.TabIndex = 16;
            this.checkEnabled.Text = "Enabled";
            this.checkEnabled.UseVisualStyleBackColor = true;
            this.checkEnabled.Click += new EventHandler(this.checkEnabled_Click);
            this.buttonZero.Location = new Point(188, 4);
            this.buttonZero.Name = "buttonZero";
            this.buttonZero.Size = new Size(53, 21);
            this.buttonZero.TabIndex = 17;
            this.buttonZero.Text = "Zero All";
            this.buttonZero.UseVisualStyleBackColor = true;
            this.buttonZero.Click += new EventHandler(this.buttonZero_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(250, 269);
            base.Controls.Add(this.buttonZero);
            base.Controls.Add(this.checkEnabled);
            base.Controls.Add(this.label10);
            base.Controls.Add(this.label9);
            base.Controls.Add(this.label8);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.trackBar5);
            base.Controls.Add(this.trackBar4);
            base.Controls.Add(this.trackBar3);
            base.Controls.Add(this.trackBar2);
            base.Controls.Add(this.trackBar1);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmEqualizer";
            this.Text = "Equalizer";
            base.TopMost = true;
            this.trackBar1.EndInit();
            this.trackBar2.EndInit();
            this.trackBar3.EndInit();
            this.trackBar4.EndInit();
            this.trackBar5.EndInit();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            int width = pictureBox1.Width;
            int height = pictureBox1.Height;
            Pen curvePen = new Pen(Color.Black);
            Pen gridPen = new Pen(Color.LightGray);
            // Grid lines run every 10 pixels from 10 up to the size; for width 235 that gives
            // vertical lines at 10, 20, up to 230.
            for (int i = 10; i <= width; i += 10)
            {
                e.Graphics.DrawLine(gridPen, new Point(i, 0), new Point(i, height));
            }
            for (int i = 10; i <= height; i += 10)
            {
                e.Graphics.DrawLine(gridPen, new Point(0, i), new Point(width, i));
            }
            // Five points span four gaps: x = 0, w/4, 2w/4, 3w/4, w. For w = 235 that is 0, 58,
            // 116, 174, 235.
            int step = width / 4;
            // Screen y grows downward, so the value is inverted: 100 draws at the top, 0 at the
            // bottom, 50 at mid-height.
            double y = height * (1.0 - (this.trackBar1.Value / 100.0));
            // For height 95 and value 75: 95 * (1 - 0.75) = 23.75, which truncates to y = 23.
            Point point1 = new Point(0, (int)y);
            y = height * (1.0 - (this.trackBar2.Value / 100.0));
            Point point2 = new Point(step, (int)y);
            y = height * (1.0 - (this.trackBar3.Value / 100.0));
            Point point3 = new Point(step * 2, (int)y);
            y = height * (1.0 - (this.trackBar4.Value / 100.0));
            Point point4 = new Point(step * 3, (int)y);
            y = height * (1.0 - (this.trackBar5.Value / 100.0));
            // The last point uses width rather than step * 4 (232 for width 235), so the curve
            // reaches the right edge.
            Point point5 = new Point(width, (int)y);
            Point[] points = new Point[] { point1, point2, point3, point4, point5 };

            // DrawCurve draws a cardinal spline through all five points, so between points the
            // line can bend past the slider values.
            e.Graphics.DrawCurve(curvePen, points);
            curvePen.Dispose();
            gridPen.Dispose();
        }
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            // Scroll fires only for user moves, not when Value is set in code, so the constructor
            // and reset update labels and the engine themselves.
            float gain = this.trackBar1.Value / 50f;
            FmodSystem.SetEqualizerBand(1, gain);
            this.label6.Text = this.trackBar1.Value.ToString();
            this.pictureBox1.Invalidate();
        }
        /// <summary>
        /// Same steps as trackBar1_Scroll, for band 2 and label7; the later handlers follow the
        /// same pattern through band 5 and label10.
        /// </summary>
        private void trackBar2_Scroll(object sender, EventArgs e)
        {
            float gain = this.trackBar2.Value / 50f;
            FmodSystem.SetEqualizerBand(2, gain);
            this.label7.Text = this.trackBar2.Value.ToString();
            this.pictureBox1.Invalidate();
        }
        private void trackBar3_Scroll(object sender, EventArgs e)
        {
            float gain = this.trackBar3.Value / 50f;
            FmodSystem.SetEqualizerBand(3, gain);
            this.label8.Text = this.trackBar3.Value.ToString();
            this.pictureBox1.Invalidate();
        }
        private void trackBar4_Scroll(object sender, EventArgs e)
        {
            float gain = this.trackBar4.Value / 50f;
            FmodSystem.SetEqualizerBand(4, gain);
            this.label9.Text = this.trackBar4.Value.ToString();
            this.pictureBox1.Invalidate();
        }
        private void trackBar5_Scroll(object sender, EventArgs e)
        {
            float gain = this.trackBar5.Value / 50f;
            FmodSystem.SetEqualizerBand(5, gain);
            this.label10.Text = this.trackBar5.Value.ToString();
            this.pictureBox1.Invalidate();
        }
    }
}
