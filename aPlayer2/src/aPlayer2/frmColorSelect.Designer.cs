namespace aPlayer2
{
	partial class frmColorSelect
	{
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboColor = new System.Windows.Forms.ComboBox();
			this.ColorBox = new System.Windows.Forms.UserControl();
			this.ColorSelector = new System.Windows.Forms.ColorDialog();
			this.SuspendLayout();
			// 
			// comboColor
			// 
			this.comboColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboColor.FormattingEnabled = true;
			this.comboColor.Items.AddRange(new object[] {
									"Fore Ground",
									"Back Ground"});
			this.comboColor.Location = new System.Drawing.Point(12, 12);
			this.comboColor.Name = "comboColor";
			this.comboColor.Size = new System.Drawing.Size(195, 21);
			this.comboColor.TabIndex = 0;
			this.comboColor.SelectedIndexChanged += new System.EventHandler(this.comboColor_SelectedIndexChanged);
			// 
			// ColorBox
			// 
			this.ColorBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ColorBox.Location = new System.Drawing.Point(12, 39);
			this.ColorBox.Name = "ColorBox";
			this.ColorBox.Size = new System.Drawing.Size(195, 54);
			this.ColorBox.TabIndex = 1;
			this.ColorBox.DoubleClick += new System.EventHandler(this.ColorBox_DoubleClick);
			this.ColorBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ColorBox_MouseUp);
			this.ColorBox.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
			// 
			// frmColorSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(219, 103);
			this.Controls.Add(this.ColorBox);
			this.Controls.Add(this.comboColor);
			this.Name = "frmColorSelect";
			this.Text = "frmColorSelect";
			this.ResumeLayout(false);
		}
	}
}
