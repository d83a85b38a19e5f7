/*
 * A Windows Forms control that draws audio as spectrum bars with slowly falling peak marks, as a
 * two-channel dot oscilloscope, or as nothing. Derived code supplies samples through the protected
 * UpdateSpectrumData and UpdateScopeData, and the SpectrumUpdateRequired or ScopeUpdateRequired
 * event is raised at the start of each paint in the matching mode. Start runs a 100 ms timer whose
 * tick invalidates the control and decays the peaks. Setting VisualizationType rebuilds the brush,
 * pen and paint delegate. A left click cycles the modes, and the context menu sets the band count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace aPlayerFunctions
{
	public class Visualization : System.Windows.Forms.UserControl
	{
		public enum VisualizationTypes {SPECTRUM, SCOPE, NOTHING};
	
		/// <summary>
		/// Static, so every instance shares one band count, and a menu choice in one control
		/// changes all of them. Each value offered divides 512 evenly.
		/// </summary>
		private static int SPECTRUM_BANDS = 128; //8, 16, 32, 64, 128, 256, 512

		public delegate void DrawModeChangedHandler (VisualizationTypes DrawMode);
				
		public delegate void UpdateHandler ();
		public event UpdateHandler SpectrumUpdateRequired;
		public event UpdateHandler ScopeUpdateRequired;
		protected delegate void VisualizationHandler (PaintEventArgs e);
		
		public VisualizationTypes _VisualizationType;
		
		/// <summary>
		/// Each of the three rows has 512 columns. Row 0 holds per-bin levels, row 1 holds per-band
		/// maxima in 0..1, and row 2 holds the decaying peak marks drawn as lines.
		/// </summary>
		protected float[,] spectrum_data;
		/// <summary>
		/// Row 0 is the left channel and row 1 the right, with one column per pixel of width.
		/// </summary>
		protected float[,] wave_data;
		
		private VisualizationHandler PaintVisualization;
	
		private Brush Brush;		
		private Pen Pen;
		private System.Windows.Forms.Timer Timer;
		
		System.ComponentModel.Container components = null;
		
		public Visualization (VisualizationTypes DrawMode)
		{
			// The property setter calls SetDrawMode, so the gradient brush is sized from the
			// control's size at this moment.
			VisualizationType = DrawMode;
		
			spectrum_data = new float[3, 512];
			
			InitializeComponent ();
		}
		
		public Visualization () : this (VisualizationTypes.SPECTRUM)
		{
		}
		
		public VisualizationTypes VisualizationType
		{
			get
			{
				return _VisualizationType;
			}
			set
			{
				_VisualizationType = value;
				SetDrawMode ();
			}
		}
	
		protected override void Dispose (bool Disposing)
		{
			if (Disposing) 
			{
				if (components != null)
					components.Dispose ();
				// The refresh timer and the brush and pen of the last draw mode end with the control.
				if (Timer != null)
					Timer.Dispose ();
				if (Brush != null)
					Brush.Dispose ();
				if (Pen != null)
					Pen.Dispose ();
			}
			base.Dispose (Disposing);
		}
	
		protected void Start ()
		{
			// A second Start replaces the timer of the first.
			if (Timer != null)
				Timer.Dispose ();
			Timer = new System.Windows.Forms.Timer ();
			// At 100 ms the control repaints ten times a second. Before Start is called, nothing
			// invalidates it on a schedule.
			Timer.Interval = 100;
			Timer.Tick += new EventHandler (this.RefreshVisualization);
			Timer.Start ();
		}
	
		protected void UpdateSpectrumData (float[] left_data, float[] right_data)
		{
			int i = 0;

			for (i = 0; i < 512; i++)
			{
				// Both input arrays need at least 512 entries. Row 1 is cleared so that the band
				// maxima below start from zero.
				spectrum_data[0, i] = (float) (((double) left_data[i] + (double) right_data[i]) / 2);
				spectrum_data[1, i] = 0;
			}
			
			UpdateSpectrumBands ();
		}
		
		protected void UpdateScopeData (float[] left_data, float[] right_data)
		{

			// The array is reallocated at the current width on each call, so both inputs must hold
			// at least Width samples.
			wave_data = new float[2, this.Width];
			for (int i = 0; i < this.Width; i++)
			{
				wave_data[0, i] = left_data[i];
				wave_data[1, i] = right_data[i];
			}
		}

		private void UpdateSpectrumBands ()
		{
			int i;
		
			float maximum = 0;

			for (i = 0; i < 512; i++)
				maximum = Math.Max (maximum, spectrum_data[0, i]);
			
			// When every bin is at or below 0.0001, the conversion is skipped, so row 1 keeps the
			// zeros set in UpdateSpectrumData and the bars drop.
			if (maximum > 0.0001f)
			{
				for (i = 0; i < 512; i++)
				{
					// 20·log10 gives decibels, which are clamped at -150 and mapped onto 0..1. For
					// example, 0.01 becomes -40 dB, then 0.267, and finally 1 - 0.267 = 0.733. A
					// level of 0 gives -infinity, which is clamped to -150 and ends as 0.
					float Value = (float) (10 * (float) Math.Log10 (spectrum_data[0, i]) * 2);
					if (Value < -150) Value = -150;
					Value = Value / -150;
					Value = 1 - Value;
					spectrum_data[0, i] = Value;
				}

				if (SPECTRUM_BANDS < 512)
				{
					for (i = 0; i < SPECTRUM_BANDS; i++)
					{
						// Each band spans 512 / bands bins and keeps their maximum. With 32 bands,
						// band 3 covers bins 48 to 63.
						int start = i * (512 / SPECTRUM_BANDS);
						int end = (i + 1) * (512 / SPECTRUM_BANDS);
						for (int x = start; x < end; x++)
							spectrum_data[1, i] = Math.Max (spectrum_data[0, x], spectrum_data[1, i]);
					}
				}
				else
				{
					// At 512 bands each bin is its own band.
					for (i = 0; i < SPECTRUM_BANDS; i++)
						spectrum_data[1, i] = spectrum_data[0, i];
				}
			}
		}
		

		private void RefreshVisualization (object sender, EventArgs e)
		{
			this.Invalidate ();

			for (int i = 0; i < SPECTRUM_BANDS; i++)
				spectrum_data[2, i] = Math.Max ((float) (spectrum_data[2, i] - 0.005f), spectrum_data[1, i]);
		}

		private void ChangeSpectrumBands (object sender, EventArgs e)
		{
			MenuItem MenuItem = (MenuItem) sender;
			// Tag holds the boxed unsigned count set in InitializeComponent, so it is read back
			// through its text.
			SPECTRUM_BANDS = Int32.Parse (MenuItem.Tag.ToString ());
		}
		
		private void ContextMenu_Popup (object sender, EventArgs e)
		{
			ContextMenu menu = (ContextMenu) sender;

			// Seven items are built in InitializeComponent, and only the one whose count matches
			// the current band count is checked.
			for (int i = 0; i < 7; i++)
				menu.MenuItems[i].Checked = (Int32.Parse(menu.MenuItems[i].Tag.ToString ()) == SPECTRUM_BANDS);
		}

		private void PaintSpectrum (PaintEventArgs e)
		{
			if (this.SpectrumUpdateRequired != null)
				this.SpectrumUpdateRequired ();
			int x = 0;
			
			// Bar width is rounded up. A 300-pixel control at 128 bands gets 3-pixel bars, so the
			// loop stops after 100 bands, when x reaches Width.
			int w = (int) Math.Ceiling ((double) ((float) Width / SPECTRUM_BANDS));
			if (w == 0) w = 1;
			
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			
			for (int i = 0; i < SPECTRUM_BANDS && x < this.Width; i++)
			{
				// A level of 1 fills the full height, and the peak line is drawn across the bar's
				// width at the peak level.
				int h = (int) ((double) spectrum_data[1, i] * Height);
				int p = (int) ((double) spectrum_data[2, i] * Height);
				
				RectangleF Rectangle = new RectangleF (x, Height - h, w, h);
				e.Graphics.FillRectangle (Brush, Rectangle);
				e.Graphics.DrawLine (Pen, x, Height - p, x + w, Height - p);
				
				x += w;
			}
		}
		
		private void PaintScope (PaintEventArgs e)
		{
			if (this.ScopeUpdateRequired != null)
				this.ScopeUpdateRequired ();
			
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			
			RectangleF rectangle;
			
			for (int i = 0; i < 2; i++)
			{
				for (int x = 0; x < this.Width; x++)
				{
					// A sample of 0 lands at Height/2 - 1 and a sample of +1 at Height - 1, so
					// larger values are drawn lower.
					float y = (float) (((wave_data[i, x] + 1) / 2) * Height - 1);
					rectangle = new RectangleF (x, y, 1, 1);
					e.Graphics.FillRectangle (Brush, rectangle);
				}
			}
		}
		
		private void PaintNothing (PaintEventArgs e)
		{
		}
		
		private void Visualization_Paint (object sender, PaintEventArgs e)
		{
			PaintVisualization (e);
		}
		
		private void Visualization_MouseClick (object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				switch (VisualizationType)
				{
					// The modes cycle in the order spectrum, scope, nothing, then back to
					// spectrum.
					case VisualizationTypes.SPECTRUM: VisualizationType = VisualizationTypes.SCOPE; break;
					case VisualizationTypes.SCOPE: VisualizationType = VisualizationTypes.NOTHING; break;
					case VisualizationTypes.NOTHING: VisualizationType = VisualizationTypes.SPECTRUM; break;
				}
				
				if (DrawModeChanged != null)
					DrawModeChanged (VisualizationType);
			}
		}
			
		public event DrawModeChangedHandler DrawModeChanged;

		private void SetDrawMode ()
		{
			// The brush and pen of the previous mode are released before the new mode makes its own.
			if (Brush != null)
				Brush.Dispose ();
			if (Pen != null)
				Pen.Dispose ();
			// Scope mode creates no new pen, and nothing mode creates neither a brush nor a pen.
			switch (VisualizationType)
			{
				case VisualizationTypes.SPECTRUM:
					Color EndColor = Color.Transparent;
					Color StartColor = this.ForeColor;
					RectangleF rcGrad = new RectangleF (0, 0, this.Width, this.Height);
				
					Brush = new LinearGradientBrush (rcGrad, StartColor, EndColor, LinearGradientMode.Vertical);
					Pen = new Pen (this.ForeColor);
					PaintVisualization = new VisualizationHandler(PaintSpectrum);
					break;
			
				case VisualizationTypes.SCOPE:
					Brush = new System.Drawing.SolidBrush (this.ForeColor);
					PaintVisualization = new VisualizationHandler(PaintScope);
					break;

				case VisualizationTypes.NOTHING:
					PaintVisualization = new VisualizationHandler(PaintNothing);
					break;
			}
		}
	
		private void InitializeComponent ()
		{
			MenuItem MenuItem = null;

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// These styles, together with OptimizedDoubleBuffer, make every frame be drawn
			// off-screen in the Paint handler alone.
			this.SetStyle (ControlStyles.UserPaint, true);
			this.SetStyle (ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle (ControlStyles.OptimizedDoubleBuffer, true);
			this.Paint += new System.Windows.Forms.PaintEventHandler (this.Visualization_Paint);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler (this.Visualization_MouseClick);
			
			MenuItem[] MenuItems = new MenuItem[7];
			// i doubles from 8 to 512 and gives seven items, while x indexes the array. Each
			// item's Tag carries its band count for the click and popup handlers.
			for (uint i = 8, x = 0; i <= 512; i*=2, x++)
			{
				MenuItem = new MenuItem (i.ToString () + " bands");
				MenuItem.Tag = i;
				MenuItem.Click += new EventHandler (ChangeSpectrumBands);
				MenuItems[x] = MenuItem;
			}
			
			this.ContextMenu = new ContextMenu (MenuItems);
			this.ContextMenu.Popup += new EventHandler (ContextMenu_Popup);
		}
	}
}
