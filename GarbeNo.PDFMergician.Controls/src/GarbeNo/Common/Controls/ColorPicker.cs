/*
 * A small clickable swatch that fills itself with the current colour and draws a dark border. A
 * click opens a colour dialog seeded with that colour, and confirming it goes through the Color
 * setter, which repaints and raises ColorChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarbeNo.Common.Controls
{
	/// <summary>
	/// A colour swatch; a click opens the colour dialog and a new choice raises ColorChanged.
	/// </summary>
	public class ColorPicker : System.Windows.Forms.UserControl
	{
		private Color color = Color.Black;
		private System.ComponentModel.Container components = null;

		public event EventHandler ColorChanged;

		public ColorPicker()
		{
			InitializeComponent();
		}

		public Color Color
		{
			get { return color; }
			set
			{
				// Only a real change repaints and raises ColorChanged, so confirming the dialog
				// with the same colour raises nothing.
				if (color != value)
				{
					color = value;
					Invalidate();
					if (ColorChanged != null)
					{
						ColorChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = new SolidBrush(color))
			{
				// Width - 1 and Height - 1 keep the border drawn by the next call inside the
				// control's edge.
				e.Graphics.FillRectangle(brush, 0, 0, Width - 1, Height - 1);
			}
			e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, Width - 1, Height - 1);
		}

		private void ColorPicker_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = color;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Color = dialog.Color;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "ColorPicker";
			this.Size = new System.Drawing.Size(16, 16);
			this.Click += new System.EventHandler(this.ColorPicker_Click);
		}
		#endregion
	}
}
