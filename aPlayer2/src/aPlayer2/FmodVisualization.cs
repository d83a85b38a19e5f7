/*
 * Draws an audio visualizer on a Windows Forms control from FMOD output. A 100 ms timer
 * invalidates the control, and each repaint runs whichever paint method LoadVisualization last
 * stored in Paint_Visualization. That method pulls fresh spectrum or wave data from
 * FmodSystem.Fmod before drawing. There are four modes: spectrum bars, a stereo scope, a
 * palette-mapped fire that flares on detected beats, and nothing. A left click moves to the next
 * mode. The mode and band count are written to Properties.Settings, and the constructor reads them
 * back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace aPlayer2
{
    public class FmodVisualization : UserControl
    {
        /// <summary>
        /// One colour per fire heat level 0 to 255, indexed directly by the Fire cells.
        /// </summary>
        private Color[] Palette = new Color[256];
        /// <summary>
        /// Heat grid indexed [x][y], sized Width by Height in InitVariables. The bottom row is
        /// reseeded each fire frame, and the rows above are computed from the rows under them.
        /// </summary>
        private int[][] Fire;
        
        /// <summary>
        /// How many of the spectrum bins the bar view draws, starting from bin 0. The context menu
        /// offers powers of two from 8 to 512.
        /// </summary>
        private int SPECTRUM_BANDS = 512;
        /// <summary>
        /// Frames of spectrum kept for beat detection, newest at index 0.
        /// </summary>
        private const int HISTORY_SIZE = 265;
        private int SPECTRUM_SIZE = 512;

        private float[] spectrum_data;
        /// <summary>
        /// Holds HISTORY_SIZE spectrum arrays, allocated only when the fire mode is loaded.
        /// </summary>
        private float[][] spectrum_history;
        private float[] spectrum_variance;
        private float[] spectrum_mean;
        private float[] spectrum_max;
        /// <summary>
        /// Highest scaled level seen so far. It only ever grows, and the spectrum bars are divided
        /// by it.
        /// </summary>
        private float spectrum_normal;
        private float[][] wave_data;
        /// <summary>
        /// Count of low bins that passed the beat test. It accumulates until a fire frame uses it
        /// and sets it back to zero.
        /// </summary>
        private int spectrum_beat;

        public enum VisualizationTypes
        {
            SPECTRUM,
            SCOPE,
            FIRE,
            NOTHING
        }

        public VisualizationTypes _VisualizationType;
        public bool DrawRollOff;
        /// <summary>
        /// Paint handler for the current mode, assigned in LoadVisualization and called by
        /// FmodVisualization_Paint.
        /// </summary>
        PaintEventHandler Paint_Visualization;

        /// <summary>
        /// Sets up double-buffered painting and the colour palette. It then restores the saved mode
        /// and band count and starts the repaint timer.
        /// </summary>
        public FmodVisualization()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            InitializeComponent();
            // Must run before SpectrumBands is set below, because that setter calls
            // UpdateSpectrumData, which writes into spectrum_max.
            InitVariables();
            // Create our palette, using HSLColor
            for (int c = 0; c < 256; c++)
            {
                // Hue runs from 0 to 85 on HSLColor's 240 scale, which is red through yellowish
                // green. Saturation 255 clamps to 1. Lightness c*2/240 reaches white from c = 120.
                // For example, c = 60 gives hue 0.083 and lightness 0.5, which converts to RGB
                // (255, 127, 0); c = 0 gives black.
                Palette[c] = (Color)new HSLColor(c / 3f, 255, Math.Min(255, c * 2));
            }

            this.ForeColorChanged += new EventHandler(FmodVisualization_ForeColorChanged);
            this.MouseUp += new MouseEventHandler(FmodVisualization_MouseUp);
            this.Paint += new PaintEventHandler(FmodVisualization_Paint);
            this.SizeChanged += new EventHandler(FmodVisualization_SizeChanged);

            // The timer goes in components, so Dispose ends it with the control.
            components = new System.ComponentModel.Container();
            System.Windows.Forms.Timer DisplayTimer = new System.Windows.Forms.Timer(components);
            // The setter also stores the value back into settings and picks the paint handler.
            VisualizationType = (VisualizationTypes)Properties.Settings.Default.Visualization;
            SpectrumBands = Properties.Settings.Default.SpectrumBands;
            // The menu built in InitializeComponent checked the count before the setting was read.
            ContextMenu = GetMenu();
            // Roughly ten repaints a second. Each repaint reads new FMOD data, so this sets the
            // visual update rate.
            DisplayTimer.Interval = 100;
            DisplayTimer.Tick += new EventHandler(DisplayTimer_Tick);
            DisplayTimer.Start();
        }

        /// <summary>
        /// Builds one checkable item for each of 8, 16, 32, 64, 128, 256 and 512 bands. Each item's
        /// Tag holds the count as an int, which Item_Click unboxes.
        /// </summary>
        private ContextMenu GetMenu()
        {
            ContextMenu cm = new ContextMenu();

            for (int i = 8; i <= 512; i *= 2)
            {
                MenuItem mi = new MenuItem(i + " bands");
                mi.Tag = i;
                mi.Click += new EventHandler(Item_Click);
                mi.Checked = i == SPECTRUM_BANDS;
                cm.MenuItems.Add(mi);

            }

            return cm;
        }

        void Item_Click(object sender, EventArgs e)
        {
            // Applies the clicked count, then rechecks every item so exactly the one matching
            // SPECTRUM_BANDS is ticked.
            SpectrumBands = (int)((MenuItem)sender).Tag;
            foreach (MenuItem mi in ContextMenu.MenuItems)
            {
                mi.Checked = (int)mi.Tag == SPECTRUM_BANDS;
            }
        }

        public VisualizationTypes VisualizationType
        {
            get { return _VisualizationType; }
            // Storing the mode also persists it and swaps in the matching paint handler. Setting
            // it again to the same value still reruns LoadVisualization.
            set
            {
                _VisualizationType = value;
                Properties.Settings.Default.Visualization = (int)value;
                LoadVisualization();
            }
        }

        void FmodVisualization_SizeChanged(object sender, EventArgs e)
        {
            // The arrays are sized from Width and Height, so a resize reallocates them. This
            // clears the fire and the roll-off peaks.
            InitVariables();

        }

        void FmodVisualization_ForeColorChanged(object sender, EventArgs e)
        {
            // The mode's handler is reloaded. In fire mode this also clears the beat history.
            LoadVisualization();
        }

        void FmodVisualization_Paint(object sender, PaintEventArgs e)
        {
            // Delegates to the handler picked by LoadVisualization.
            Paint_Visualization(sender, e);
        }

        void FmodVisualization_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                ToggleVisualization();
        }

        /// <summary>
        /// Maps the current mode to its paint method. Fire mode also allocates zeroed mean,
        /// variance and history arrays, so every switch into fire starts beat detection with an
        /// empty history.
        /// </summary>
        private void LoadVisualization()
        {
            switch (VisualizationType)
            {
                case VisualizationTypes.SPECTRUM: Paint_Visualization = new PaintEventHandler(FmodSpectrum_Paint); break;
                case VisualizationTypes.SCOPE: Paint_Visualization = new PaintEventHandler(FmodScope_Paint); break;
                case VisualizationTypes.FIRE:
                    spectrum_mean = new float[SPECTRUM_SIZE];
                    spectrum_variance = new float[SPECTRUM_SIZE];
                    spectrum_history = new float[HISTORY_SIZE][];
                    for (int h = 0; h < HISTORY_SIZE; h++)
                    {
                        spectrum_history[h] = new float[SPECTRUM_SIZE];
                    }

                    Paint_Visualization = new PaintEventHandler(FmodFire_Paint);
                    break;
                case VisualizationTypes.NOTHING: Paint_Visualization = new PaintEventHandler(FmodNothing_Paint); break;
            }
        }

        /// <summary>
        /// Advances the mode in the cycle SPECTRUM, SCOPE, FIRE, NOTHING, then back to SPECTRUM.
        /// </summary>
        private void ToggleVisualization()
        {
            switch (VisualizationType)
            {
                case VisualizationTypes.SPECTRUM:
                    VisualizationType = VisualizationTypes.SCOPE;
                    break;
                case VisualizationTypes.SCOPE:
                    VisualizationType = VisualizationTypes.FIRE;
                    break;
                case VisualizationTypes.FIRE:
                    VisualizationType = VisualizationTypes.NOTHING;
                    break;
                case VisualizationTypes.NOTHING:
                    VisualizationType = VisualizationTypes.SPECTRUM;
                    break;
            }
            LoadVisualization();
        }

        public int SpectrumBands
        {
            // The setter reads one spectrum frame from FMOD, then stores the count in settings.
            set
            {
                SPECTRUM_BANDS = value;
                UpdateSpectrumData();
                Properties.Settings.Default.SpectrumBands = SPECTRUM_BANDS;

            }
        }

        /// <summary>
        /// Both spectrum arrays hold at least 512 entries, enough for every bin that
        /// UpdateSpectrumData writes.
        /// </summary>
        private void InitVariables()
        {
            spectrum_max = new float[Math.Max(512, Width)];
            spectrum_data = new float[Math.Max(512, Width)];
            Fire = new int[Width][];
            for (int x = 0; x < Width; x++)
                Fire[x] = new int[Height];

        }

        /// <summary>
        /// Converts each averaged bin to decibels, 20*log10(level). It clamps at -150 dB and maps
        /// -150..0 dB onto 0..1 as 1 + dB/150. For example, a level of 0.001 is -60 dB and becomes
        /// 0.6, and a level of 0 gives negative infinity, which clamps to 0. The values are then
        /// divided by the running maximum, and the roll-off peaks are updated.
        /// </summary>
        private void UpdateSpectrumData()
        {
            spectrum_data = GetSpectrumCenter();
            float vol = FmodSystem.Volume;
            
            for (int i = 0; i < SPECTRUM_SIZE; i++)
            {
                float v = (float)(10 * Math.Log10(spectrum_data[i])) * 2;
                if (v < -150) v = -150;
                v = 1 - (float)(v / (-150));
                spectrum_data[i] = v;
                spectrum_normal = Math.Max(spectrum_normal, spectrum_data[i]);
            }

            for (int i = 0; i < SPECTRUM_SIZE; i++)
            {
                // Until a level above silence has been seen there is nothing to scale by, and the
                // zero levels stay zero.
                if (spectrum_normal > 0) spectrum_data[i] /= spectrum_normal;
                // Each roll-off peak falls by 0.01 per update unless the new bar reaches it, which
                // gives the slow-falling line.
                spectrum_max[i] = Math.Max(spectrum_max[i] - 0.01f, spectrum_data[i]);
            }

        }
        
        
        /// <summary>
        /// Reads SPECTRUM_SIZE bins for channel 0 and channel 1 with a triangle window and returns
        /// their average, one mono spectrum.
        /// </summary>
        private float[] GetSpectrumCenter()
        {
            float[] left = new float[SPECTRUM_SIZE];
            float[] right = new float[SPECTRUM_SIZE];
            float[] data = new float[SPECTRUM_SIZE];

            FmodSystem.Fmod.getSpectrum(left, SPECTRUM_SIZE, 0, FMOD.DSP_FFT_WINDOW.TRIANGLE);
            FmodSystem.Fmod.getSpectrum(right, SPECTRUM_SIZE, 1, FMOD.DSP_FFT_WINDOW.TRIANGLE);

            for (int i = 0; i < data.Length; i++)
                data[i] = (left[i] + right[i]) / 2;

            return data;

        }
        /// <summary>
        /// Pushes the current spectrum onto the history and drops the oldest frame. For the lowest
        /// 50 bins it then computes the mean and the mean absolute deviation over the whole
        /// history. Each bin whose current value beats mean plus deviation plus a level-dependent
        /// term adds one to spectrum_beat.
        /// </summary>
        private void UpdateBeatData()
        {
            spectrum_data = GetSpectrumCenter();
            
            // Only array references move here. Each frame gets a new array from GetSpectrumCenter,
            // so old entries stay intact.
            for (int i = HISTORY_SIZE - 1; i > 0; i--)
                spectrum_history[i] = spectrum_history[i - 1];
            spectrum_history[0] = spectrum_data;

            for (int i = 0; i < 50; i++)
            {
                spectrum_mean[i] = 0;
                for (int j = 0; j < HISTORY_SIZE; j++)
                    spectrum_mean[i] += spectrum_history[j][i];
                spectrum_mean[i] /= HISTORY_SIZE;
            }

            for (int i = 0; i < 50; i++)
            {
                spectrum_variance[i] = 0;
                for (int j = 0; j < HISTORY_SIZE; j++)
                    spectrum_variance[i] += Math.Abs(spectrum_history[j][i] - spectrum_mean[i]);
                spectrum_variance[i] /= HISTORY_SIZE;
            }

            for (int i = 0; i < 50; i++)
                if (spectrum_data[i] > spectrum_variance[i] + spectrum_mean[i] + 10 * System.Math.Log10(spectrum_data[i]) * 2 / -1500)
                    spectrum_beat++;
        }
        /// <summary>
        /// Reads one sample per pixel column for each of the two channels, allocating new arrays on
        /// every call.
        /// </summary>
        private void UpdateWaveData()
        {
            wave_data = new float[2][];
            wave_data[0] = new float[Width];
            wave_data[1] = new float[Width];
            FmodSystem.Fmod.getWaveData(wave_data[0], Width, 0);
            FmodSystem.Fmod.getWaveData(wave_data[1], Width, 1);
        }

        /// <summary>
        /// Advances the fire one step per paint. It seeds the bottom row from the beat count,
        /// propagates heat upward, and draws the grid through Palette.
        /// </summary>
        private void FmodFire_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

            UpdateBeatData();

            // Fire draws nothing until a level of at least 0.01 has been seen. spectrum_normal is
            // raised only in UpdateSpectrumData, so fire runs it until then.
            if (spectrum_normal < 0.01)
            {
                UpdateSpectrumData();
                return;
            }

            int WIDTH = Width, HEIGHT = Height;
            // Supplies the noise added to the seeded bottom-row heat.
            Random rand = new Random();
            if (spectrum_beat > 0)
            {
                for (int i = 0; i < WIDTH; i++)
                {
                    // Seed heat is 20 per beat bin plus noise, capped at 255 so it can index
                    // Palette. Three bins give 60 to 159.
                    Fire[i][HEIGHT - 1] = Math.Min((spectrum_beat * 20) + rand.Next(100), 255);
                }
                spectrum_beat = 0;
            }
            else
            {
                // With no beat, the bottom row gets only 0 to 49. That stays under the 100
                // threshold, so the fire rises weakly between beats.
                for (int i = 0; i < WIDTH; i++)
                {
                    Fire[i][HEIGHT - 1] = rand.Next(50);
                }
            }

            // Rows are processed top down, so each row reads the rows below it before they are
            // rewritten this frame. Index arithmetic wraps around with modulo, so the last columns
            // read column 0 and the rows near the bottom read rows from the top.
            for (int y = 0; y < HEIGHT - 1; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    if (Fire[x][y] > 100)
                    {
                        // Cells above 100 take the three cells below plus the one two rows down,
                        // times 32/129, a shade under their average, so heat cools as it rises.
                        // Four 255s give 32640/129 = 253, so values stay inside the 256-entry
                        // Palette.
                        Fire[x][y] = (Fire[(x - 1 + WIDTH) % WIDTH][(y + 1) % HEIGHT]
                                 + Fire[x % WIDTH][(y + 1) % HEIGHT]
                                 + Fire[(x + 1) % WIDTH][(y + 1) % HEIGHT]
                                 + Fire[x % WIDTH][(y + 2) % HEIGHT]) * 32 / 129;

                    }
                    else
                    {
                        // Cells at 100 or less mix the cell below, two and three rows down and the
                        // lower-right neighbour, times 64/257, just under their average. Four 255s
                        // give 65280/257 = 254, so this branch also stays inside the Palette.
                        Fire[x][y] = (Fire[(x + 0) % WIDTH][(y + 1) % HEIGHT]
                                + Fire[(x + 0) % WIDTH][(y + 2) % HEIGHT]
                                + Fire[(x + 1) % WIDTH][(y + 1) % HEIGHT]
                                + Fire[(x + 0) % WIDTH][(y + 3) % HEIGHT]) * 64 / 257;

                    }
                }
            }

            //draw graphics
            Bitmap b = new Bitmap(WIDTH, HEIGHT);
            for (int x = 0; x < WIDTH; x++)
            {
                for (int y = 0; y < HEIGHT; y++)
                {
                    // SetPixel is called once per cell. A fresh bitmap is built every frame and
                    // disposed after drawing.
                    b.SetPixel(x, y, Palette[Fire[x][y]]);
                }
            }
            e.Graphics.DrawImageUnscaled(b, new Point(0, 0));
            b.Dispose();

        }
        /// <summary>
        /// Draws bars for bins 0 through SPECTRUM_BANDS-1, left to right. The bar height is the
        /// normalized level times Height. When DrawRollOff is set, a line is also drawn at each
        /// bin's decaying peak.
        /// </summary>
        private void FmodSpectrum_Paint(object sender, PaintEventArgs e)
        {
            UpdateSpectrumData();
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Rounds up so the bands fill the width. With Width 253 and 8 bands this gives 32
            // pixels, and the last bar runs past the edge. With 512 bands it gives 1 pixel, and
            // drawing stops at the edge after 253 bars.
            int band_width = (int)Math.Ceiling((double)Width / SPECTRUM_BANDS);
            if (band_width == 0) band_width = 1;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

            int curX = 0;
            int curBand = 0;
            // The fill fades vertically from ForeColor to transparent across the whole client
            // area, so each bar's shade depends on its screen height.
            System.Drawing.Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, ForeColor, Color.Transparent, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            Pen rolloff = new Pen(ForeColor);

            // Stops at whichever runs out first, the bands or the width.
            while (curBand < SPECTRUM_BANDS && curX < Width)
            {
                int bar_height = (int)(spectrum_data[curBand] * Height);
                int bar_roll_height = (int)(spectrum_max[curBand] * Height);

                RectangleF rect = new RectangleF(curX, Height - bar_height, band_width, bar_height);
                e.Graphics.FillRectangle(brush, rect);

                if (DrawRollOff)
                    e.Graphics.DrawLine(rolloff, curX, Height - bar_roll_height, curX + band_width, Height - bar_roll_height);

                curBand++;
                curX += band_width;
            }
            brush.Dispose();
            rolloff.Dispose();
        }

        /// <summary>
        /// Plots one dot per column for each of the two channels in ForeColor. Both channels go
        /// into the same area.
        /// </summary>
        private void FmodScope_Paint(object sender, PaintEventArgs e)
        {

            UpdateWaveData();
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            System.Drawing.Brush brush = new SolidBrush(ForeColor);

            for (int c = 0; c < 2; c++)
            {
                for (int X = 0; X < Width; X++)
                {
                    // Maps a sample of -1..1 onto -1..Height-1, so positive samples are drawn
                    // lower on the control.
                    float y = (float)(((wave_data[c][X] + 1) / 2) * Height - 1);

                    e.Graphics.FillRectangle(brush, new RectangleF(X, y, 1, 1));
                }
            }
            brush.Dispose();

        }
        private void FmodNothing_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Requests a repaint, which makes the current paint handler pull new audio data.
        /// </summary>
        void DisplayTimer_Tick(object sender, EventArgs e)
        {
            Invalidate();
        }


        /// <summary>
        /// Converts between System.Drawing.Color and hue, saturation and lightness. It stores each
        /// component as 0..1 and exposes it on a 0..240 scale.
        /// </summary>
        class HSLColor
        {
            #region Constants
            /// <summary>
            /// Factor between the public 0..240 values and the stored 0..1 values.
            /// </summary>
            private const double scale = 240.0 ;
            #endregion

            private double hue = 1.0 ;
            private double saturation = 1.0 ;
            private double luminosity = 1.0 ;

            #region Properties
            public double Hue
            {
                get { return hue * scale ; }
                // Out-of-range inputs are clamped, not rejected. 255 becomes 1.0.
                set { hue = CheckRange(value / scale) ; }
            }
            public double Saturation
            {
                get { return saturation * scale ; }
                set { saturation = CheckRange(value / scale) ; }
            }
            public double Luminosity
            {
                get { return luminosity * scale ; }
                set { luminosity = CheckRange(value / scale) ; }
            }
            #endregion

            #region Private
            private double CheckRange(double value)
            {
                if (value < 0.0)
                    value = 0.0 ;
                else if (value > 1.0)
                    value = 1.0 ;
                return value ;
            }
            #endregion
            #region Public
            public override string ToString()
            {
                return String.Format("H: {0:#0.##} S: {1:#0.##} L: {2:#0.##}", Hue, Saturation, Luminosity) ;
            }
            public string ToRGBString()
            {
                Color color = (Color)this ;
                return String.Format("R: {0:#0.##} G: {1:#0.##} B: {2:#0.##}", color.R, color.G, color.B) ;
            }

            #endregion

            #region Casts to/from System.Drawing.Color
            /// <summary>
            /// Uses the standard HSL to RGB formula. Lightness 0 gives black, and saturation 0
            /// gives a grey equal to the lightness. Otherwise each channel samples a
            /// piecewise-linear curve at the hue shifted by +1/3, 0 and -1/3.
            /// </summary>
            public static implicit operator Color(HSLColor hslColor)
            {
                double r = 0, g = 0, b = 0;
                if (hslColor.luminosity != 0)
                {
                    if (hslColor.saturation == 0)
                        r = g = b = hslColor.luminosity;
                    else
                    {
                        double temp2 = GetTemp2(hslColor);
                        double temp1 = 2.0 * hslColor.luminosity - temp2;

                        r = GetColorComponent(temp1, temp2, hslColor.hue + 1.0 / 3.0);
                        g = GetColorComponent(temp1, temp2, hslColor.hue);
                        b = GetColorComponent(temp1, temp2, hslColor.hue - 1.0 / 3.0);
                    }
                }
                return Color.FromArgb((int)(255 * r), (int)(255 * g), (int)(255 * b));
            }

            private static double GetColorComponent(double temp1, double temp2, double temp3)
            {
                temp3 = MoveIntoRange(temp3);
                if (temp3 < 1.0 / 6.0)
                    return temp1 + (temp2 - temp1) * 6.0 * temp3;
                else if (temp3 < 0.5)
                    return temp2;
                else if (temp3 < 2.0 / 3.0)
                    return temp1 + ((temp2 - temp1) * ((2.0 / 3.0) - temp3) * 6.0);
                else
                    return temp1;
            }

            /// <summary>
            /// Wraps the hue by one turn at most. That covers the hue plus or minus 1/3 inputs
            /// produced from a hue in 0..1.
            /// </summary>
            private static double MoveIntoRange(double temp3)
            {
                if (temp3 < 0.0)
                    temp3 += 1.0;
                else if (temp3 > 1.0)
                    temp3 -= 1.0;
                return temp3;
            }

            /// <summary>
            /// Upper bound of the channel curve. Below 0.5 lightness it is L*(1+S), otherwise
            /// L+S-L*S. Both give 1 at L 0.5 and S 1.
            /// </summary>
            private static double GetTemp2(HSLColor hslColor)
            {
                double temp2;
                if (hslColor.luminosity < 0.5)
                    temp2 = hslColor.luminosity * (1.0 + hslColor.saturation);
                else
                    temp2 = hslColor.luminosity + hslColor.saturation - (hslColor.luminosity * hslColor.saturation);
                return temp2;
            }


            /// <summary>
            /// Relies on GetHue, GetSaturation and GetBrightness. Hue is divided by 360 to match
            /// the 0..1 storage.
            /// </summary>
            public static implicit operator HSLColor(Color color)
            {
                HSLColor hslColor = new HSLColor();
                hslColor.hue = color.GetHue() / 360.0; //we store hue as 0-1 as opposed to 0-360 
                hslColor.luminosity = color.GetBrightness();
                hslColor.saturation = color.GetSaturation();
                return hslColor;
                
            }

            /// <summary>
            /// Converts through Color and copies the three stored components.
            /// </summary>
            public void SetRGB(int red, int green, int blue)
            {
                HSLColor hslColor = (HSLColor)Color.FromArgb(red, green, blue);
                this.hue = hslColor.hue;
                this.saturation = hslColor.saturation;
                this.luminosity = hslColor.luminosity;
            }

            #endregion
            #region Constructors
            public HSLColor()
            {
            }
            public HSLColor(Color color)
            {
                SetRGB(color.R, color.G, color.B);
            }
            public HSLColor(int red, int green, int blue)
            {
                SetRGB(red, green, blue);
            }
            /// <summary>
            /// Takes values on the 0..240 scale through the clamping properties.
            /// </summary>
            public HSLColor(double hue, double saturation, double luminosity)
            {
                this.Hue = hue;
                this.Saturation = saturation;
                this.Luminosity = luminosity;
            }
            #endregion
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Owns the display timer created in the constructor, so disposing the control also
        /// disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs before the settings are read, so the menu built here checks the default band count.
        /// The constructor then builds the menu again.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FmodFire
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FmodFire";
            this.Size = new System.Drawing.Size(253, 72);
            this.ResumeLayout(false);
            ContextMenu = GetMenu();

        }

        #endregion
    }
}
