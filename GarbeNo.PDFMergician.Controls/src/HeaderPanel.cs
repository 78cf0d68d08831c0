/*
 * A panel that paints a light title strip across its top and reserves 25 pixels of top dock
 * padding, so docked children start below the strip. Title, TitleFont and TextColor each repaint
 * on assignment. The panel is double-buffered and repaints fully on resize, so the strip and its
 * trimmed title follow the width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// A panel with a title bar; its contents start below the 25 pixel bar.
	/// </summary>
	public class HeaderPanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Height reserved for the header: the drawn bar is 21 pixels, its bottom line sits at y
		/// 21, and the rest is a gap above the contents.
		/// </summary>
		private const int HEADER = 25;
		private string title = "";
		private Font titleFont;
		private Color textColor = SystemColors.ControlText;
		private System.ComponentModel.Container components = null;

		public HeaderPanel()
		{
			InitializeComponent();
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		public string Title
		{
			get { return title; }
			set { title = value; Invalidate(); }
		}

		public Font TitleFont
		{
			// With no font set, the panel's own Font is used, so the title follows changes to it.
			get { return titleFont != null ? titleFont : Font; }
			set { titleFont = value; Invalidate(); }
		}

		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bar = new Rectangle(0, 0, Width, HEADER - 4);
			using (Brush back = new SolidBrush(SystemColors.ControlLight))
			using (Brush text = new SolidBrush(textColor))
			{
				e.Graphics.FillRectangle(back, bar);
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, bar.Bottom, Width, bar.Bottom);
				StringFormat format = new StringFormat();
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				// The title is centred vertically in the bar, inset 4 pixels on each side, and
				// ends in an ellipsis when it is wider than that.
				e.Graphics.DrawString(title, TitleFont, text, new RectangleF(4, 0, Width - 8, bar.Height), format);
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
			this.DockPadding.Top = HEADER;
			this.Name = "HeaderPanel";
			this.Size = new System.Drawing.Size(334, 128);
		}
		#endregion
	}
}
