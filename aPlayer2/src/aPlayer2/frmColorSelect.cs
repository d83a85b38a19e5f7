/*
 * Shows and edits the two colours kept in the application settings, the foreground and the
 * background colour. The combo box picks which one; DrawColor copies that setting into
 * SelectedColor and repaints the preview box. Double-clicking the box opens the colour dialog and
 * writes its colour to the chosen setting, while a right-click resets that setting to a system
 * colour. Both then raise ColorChanged and redraw the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace aPlayer2
{
	public partial class frmColorSelect : Form
	{
		#region Events
		
		public event frmMain.NoArgsHandler ColorChanged;
		
		#endregion
		#region Constructors
		
		public frmColorSelect()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			
			//Add any initialization after the InitializeComponent() call
			comboColor.SelectedIndex = 0;
			
			// Opens the dialog with its custom-colour section already expanded.
			this.ColorSelector.FullOpen = true;
			// Setting SelectedIndex above already ran DrawColor through
			// comboColor_SelectedIndexChanged; this draws the preview again.
			this.DrawColor();
		}
		#endregion
		#region Methods
		
		private void ColorBox_DoubleClick(System.Object sender, System.EventArgs e)
		{
			// The dialog starts at the colour currently shown.
			this.ColorSelector.Color = this.SelectedColor;
			this.ColorSelector.ShowDialog();
			
			// Index 0 is "Fore Ground" and 1 is "Back Ground", matching the designer's item order.
			switch (comboColor.SelectedIndex) {
				case 0:
					//Fore
					Properties.Settings.Default.ForeColor = this.ColorSelector.Color;
					break;
				case 1:
					//Back
					Properties.Settings.Default.BackColor = this.ColorSelector.Color;
					break;
			}
			
			//Event
			this.ColorChanged();
			
			//Draw new color
			this.DrawColor();
		}
		
		private void ColorBox_Paint(System.Object sender, PaintEventArgs e)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			SolidBrush BackBrush = new SolidBrush(this.SelectedColor);
			SolidBrush TextBrush = new SolidBrush(Color.Black);
			
			e.Graphics.FillRectangle(BackBrush, this.ClientRectangle);
			e.Graphics.DrawString("Double click to change\nRight click to reset", this.Font, TextBrush, new RectangleF(0, 0, this.ColorBox.Width, this.ColorBox.Height), sf);
			BackBrush.Dispose();
			TextBrush.Dispose();
			sf.Dispose();
		}
		
		private void comboColor_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			this.DrawColor();
		}
		
		/// <summary>
		/// Selects the correct color from the Settings file based on the type of color currently being displayed
		/// </summary>
		private void DrawColor()
		{
			switch (comboColor.SelectedIndex) {
				case 0:
					//Fore
					this.SelectedColor = Properties.Settings.Default.ForeColor;
					break;
				case 1:
					//Back
					this.SelectedColor = Properties.Settings.Default.BackColor;
					break;
			}
			
			// Invalidating makes ColorBox_Paint fill the box with the new SelectedColor.
			this.ColorBox.Invalidate();
		}
		#endregion
		#region Fields
		
		private System.Windows.Forms.UserControl ColorBox;
		private System.Windows.Forms.ColorDialog ColorSelector;
		private System.Windows.Forms.ComboBox comboColor;
		private System.Drawing.Color SelectedColor;
		#endregion
		#region MouseHandlers
		
		private void ColorBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the right button resets; other button releases do nothing.
			if (e.Button == MouseButtons.Right) {
				//Right Mouse Button
				switch (this.comboColor.SelectedIndex) {
					case 0:
						// The foreground default is ControlDark and the background default is
						// Control.
						aPlayer2.Properties.Settings.Default.ForeColor = Color.FromKnownColor(KnownColor.ControlDark);
						break;
					case 1:
						aPlayer2.Properties.Settings.Default.BackColor = Color.FromKnownColor(KnownColor.Control);
						break;
				}
				
				//Event
				this.ColorChanged();
				
				//Draw new color
				this.DrawColor();
			}
		}
		#endregion
	}
}
