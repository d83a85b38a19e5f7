/*
 * Draws a bordered bar that fills in proportion to Value over Maximum, horizontally or vertically,
 * and lets the user drag the value with the mouse. Setting Value or Maximum runs the position
 * routine, which turns the value into a pixel offset in _Position and repaints. OnPaint then fills
 * a rectangle up to that offset, draws a line at it and draws the border. A mouse press starts a
 * timer that reads the cursor on each tick, sets Value and raises Scroll until the button is
 * released. Hovering shows the ToolTip text when it is not empty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace aPlayer2
{
	/// <summary>
	/// Painting and position math go through delegates that the Orientation and DrawGradient
	/// setters swap, so each orientation has its own rectangle, line and brush.
	/// </summary>
	public class TrackBar : UserControl
	{
		#region Delegates
		
		private delegate Brush BrushHandler();
		private delegate Rectangle RectangleHandler();
		private delegate Point[] LineHandler();
		
		#endregion
		#region Anticipatory Handlers
		
		private BrushHandler GetBrush;
		private RectangleHandler GetProgressRect;
		/// <summary>
		/// Recomputes _Position from Value and Maximum for the current orientation and invalidates;
		/// both the Value and Maximum setters call it.
		/// </summary>
		private frmMain.NoArgsHandler GetProgressPosition;
		private LineHandler GetLine;
		
		#endregion
		#region Events
		
		/// <summary>
		/// Raised only from the drag timers, and only when the dragged value differs from the
		/// current one; setting Value in code does not raise it.
		/// </summary>
		public event EventHandler Scroll;
		
		#endregion
		#region Constructor
		
		public TrackBar()
		{
			this.DoubleBuffered = true;
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Orientation must be set before the first paint because it assigns the rectangle,
			// position and line delegates. DrawGradient then picks GetBrush.
			Orientation = System.Windows.Forms.Orientation.Horizontal;
			DrawGradient = false;
		}
		#endregion
		#region Methods
		
		private Brush GetGradientBrush(LinearGradientMode Mode)
		{
			// The gradient spans the whole client area, not just the filled part, so the fill
			// shows its share of a fade from the settings ForeColor to transparent; the solid
			// brush uses the control's own ForeColor instead.
			return new LinearGradientBrush(this.ClientRectangle, Properties.Settings.Default.ForeColor, Color.Transparent, Mode);
		}
		
		private Brush GetHorizontalGradientBrush()
		{
			return GetGradientBrush(LinearGradientMode.Horizontal);
		}
		
		private Brush GetVerticalGradientBrush()
		{
			return GetGradientBrush(LinearGradientMode.Vertical);
		}
		
		private Point[] HorizontalLine()
		{
			Point[] P = new Point[2];
			
			//Top
			P[0] = new Point(_Position, 0);
			//Bottom
			P[1] = new Point(_Position, this.Height);
			return P;
		}
		
		/// <summary>
		/// Calculates the position of the ProgressBar based on the width of the ProgressBar.
		/// </summary>
		private void HorizontalPosition()
		{
			if (_Maximum > 0) {
				// Scales the value to the width: Value 30, Maximum 120 and Width 200 give 30 / 120
				// * 200 = 50 pixels.
				_Position = (int)((double)_Value / _Maximum * this.Width);
			} else {
				// Keeps the bar empty when Maximum is zero or negative rather than dividing by it.
				_Position = 0;
			}
			this.Invalidate();
		}
		
		private Rectangle HorizontalRect()
		{
			return new Rectangle(0, 0, _Position, this.Height);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			InScroll = true;
			// A new timer is made on each press and stops itself on the first tick after InScroll
			// turns false.
			Timer ScrollTimer = new Timer();
			// A 1 ms interval polls the cursor as often as the timer fires while the button is
			// held.
			ScrollTimer.Interval = 1;
			
			// The orientation is read at press time, so the tick handler stays fixed for the whole
			// drag.
			if (_Orientation == Orientation.Horizontal) {
				ScrollTimer.Tick += ScrollTimer_TickHorizontal;
			} else {
				ScrollTimer.Tick += ScrollTimer_TickVertical;
			}
			ScrollTimer.Start();
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.InScroll = false;
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Disposing the tooltip hides it, and Tip_Disposed clears the field for the next hover.
			if (Tip != null) {
				Tip.Dispose();
			}
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			//Draw the Position
			using (Brush Brush = GetBrush()) {
				// A new brush is built on each paint and disposed by the using block, so a
				// gradient follows the control's current size.
				e.Graphics.FillRectangle(Brush, GetProgressRect());
			}
			//Draw the Progress Bar line (Should be same color as the border)
			using (Pen Pen = new Pen(this.ForeColor)) {
				e.Graphics.DrawLines(Pen, GetLine());
				//Draw the Square Border around the ProgressBar
				e.Graphics.DrawRectangle(Pen, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
			}
		}
		
		private void ScrollTimer_TickHorizontal(object sender, System.EventArgs e)
		{
			if (InScroll) {
				double Position = this.PointToClient(Cursor.Position).X;
				// With Width 200, Maximum 120 and the cursor at X 50, Value is 50 / 200 * 120 =
				// 30; the cursor is read even outside the control, so X past the edge gives a
				// value above Maximum or below zero.
				int Value = (int)((Position / this.Width) * _Maximum);
				// Skipping unchanged values keeps a still mouse from raising Scroll on every tick.
				if (Value != _Value) {
					this.Value = Value;
					this.Scroll(this, new EventArgs());
				}
			} else {
				Timer T = (Timer)sender;
				T.Stop();
			}
		}
		
		private void ScrollTimer_TickVertical(object sender, System.EventArgs e)
		{
			if (InScroll) {
				Point P = this.PointToClient(Cursor.Position);
				// Client Y counts down from the top, so it is flipped to measure from the bottom:
				// Height 100 and Y 25 give 75, and with Maximum 120 a Value of 90.
				double Position = this.Height - P.Y;
				int Value = (int)((Position / this.Height) * _Maximum);
				if (Value != _Value) {
					this.Value = Value;
					this.Scroll(this, new EventArgs());
				}
			} else {
				Timer T = (Timer)sender;
				T.Stop();
			}
		}
		
		private void Tip_Disposed(object sender, System.EventArgs e)
		{
			Tip = null;
		}
		
		private void TrackBar_MouseHover(object sender, System.EventArgs e)
		{
			// Only one tooltip exists at a time; Tip_Disposed resets the field so a later hover
			// can make a new one.
			if (Tip == null) {
				Tip = new ToolTip();
				Tip.UseFading = true;
				Tip.Disposed += Tip_Disposed;
				Tip.Show(ToolTip, this);
			}
		}
		
		private Point[] VerticalLine()
		{
			Point[] P = new Point[2];
			
			//Top
			P[0] = new Point(0, this.Height - _Position);
			//Bottom
			P[1] = new Point(this.Width, this.Height - _Position);
			return P;
		}
		
		private void VerticalPosition()
		{
			if (_Maximum > 0) {
				_Position = (int)((double)_Value / _Maximum * this.Height);
			} else {
				_Position = 0;
			}
			this.Invalidate();
		}
		
		private Rectangle VerticalRect()
		{
			// The fill grows upward from the bottom: Height 100 and _Position 40 give a rectangle
			// at Y 60 with height 40, whose top edge VerticalLine draws.
			return new Rectangle(0, this.Height - _Position, this.Width, _Position);
		}
		#endregion
		#region Properties
		
		public bool DrawGradient {
			get { return _DrawGradient; }
			set {
				_DrawGradient = value;
				if (DrawGradient) {
					// The gradient direction follows the bar's direction.
					if (Orientation == System.Windows.Forms.Orientation.Vertical) {
						GetBrush = GetVerticalGradientBrush;
					} else {
						GetBrush = GetHorizontalGradientBrush;
					}
				} else {
					GetBrush = GetSolidBrush;
				}
			}
		}
		
		private Brush GetSolidBrush()
		{
			return new SolidBrush(this.ForeColor);
		}
		
		public int Maximum {
			get { return _Maximum; }
			set {
				_Maximum = value;
				// Every change of Maximum resets Value to zero; the Value setter already
				// recomputes the position, and the next line runs it again.
				Value = 0;
				GetProgressPosition();
			}
		}
		
		public Orientation Orientation {
			get { return _Orientation; }
			set {
				_Orientation = value;
				if (_Orientation == Orientation.Horizontal) {
					GetProgressRect = HorizontalRect;
					GetProgressPosition = HorizontalPosition;
					GetLine = HorizontalLine;
				} else {
					GetProgressRect = VerticalRect;
					GetProgressPosition = VerticalPosition;
					GetLine = VerticalLine;
				}
				// Reassigning DrawGradient reruns its setter, so a gradient brush switches
				// direction along with the orientation.
				DrawGradient = DrawGradient;
			}
		}
		
		private string _ToolTip = string.Empty;
		
		public string ToolTip {
			get { return _ToolTip; }
			set {
				// Null is stored as empty, so the getter never returns null.
				if (value == null)
					value = string.Empty;
				_ToolTip = value;
				// An empty text detaches the hover handler so no tooltip shows; non-empty text
				// attaches it.
				if (_ToolTip.Equals(string.Empty)) {
					this.MouseHover -= TrackBar_MouseHover;
				} else {
					this.MouseHover += TrackBar_MouseHover;
				}
			}
		}
		
		public int Value {
			get { return _Value; }
			set {
				// The value is stored as given, with no clamping to zero through Maximum.
				_Value = value;
				GetProgressPosition();
			}
		}
		#endregion
		#region Fields
		
		private bool _DrawGradient;
		private int _Maximum;
		private Orientation _Orientation;
		private int _Position;
		private int _Value;
		/// <summary>
		/// Used for when we are scrolling the player (changing the position of the current media).
		/// </summary>
		private bool InScroll;
		private ToolTip Tip;
		
		#endregion
	}
}
