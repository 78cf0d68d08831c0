/*
 * Displays one page of a PDF template. iTextSharp reads the crop box and the form field positions,
 * Docnet renders the page to a bitmap, and painting scales both to the control's width. The widget
 * boxes are the template fields that match a child of the page plus the widgets of fields below
 * the page, rebuilt on every paint and hit test. A click selects the topmost field under the
 * pointer. With Editable and ShowFieldCreationTools on, a left drag over empty space adds a new
 * text box field.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Shows a page node's template page, rendered by PDFium and fitted to the width, with the
	/// widgets of its fields drawn over it. A click selects a field; with the creation tools on,
	/// dragging over empty page space draws a new text field.
	/// </summary>
	public class PageViewer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Render scale passed to Docnet; the bitmap is drawn scaled into the page rectangle, so
		/// this only sets its resolution.
		/// </summary>
		private const float SCALE = 2f;
		/// <summary>
		/// Pixel gap left and above the page, also added to the scroll height.
		/// </summary>
		private const int MARGIN = 8;
		/// <summary>
		/// Grid spacing in PDF points; at 72 points per inch this is half an inch.
		/// </summary>
		private const float GRID = 36f;

		private Core.Page page;
		private Bitmap image;
		private string error;
		/// <summary>
		/// Crop box in PDF points, where y grows upward, so cropTop is the largest y and screen
		/// rows are measured down from it.
		/// </summary>
		private float cropLeft, cropTop, pageWidth, pageHeight;
		/// <summary>
		/// Boxes read from the template with Field still null; Boxes resolves them against the
		/// page's children each time.
		/// </summary>
		private ArrayList templateBoxes = new ArrayList();
		private Field selectedField;
		private Field hoverField;
		private bool editable;
		private bool showFieldCreationTools;
		private bool showGridTools;
		private bool dragging;
		private Point dragStart;
		private Rectangle dragRect;
		private System.ComponentModel.Container components = null;

		public event EventHandler SelectedFieldChanged;
		public event FieldEventHandler FieldHover;
		public event FieldEventHandler FieldCreated;

		public PageViewer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The constructor does not call this; here double-buffered user painting is switched on.
		/// </summary>
		public void InitializeViewer()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			AutoScroll = true;
		}

		#region Properties
		/// <summary>
		/// Setting a page (again) reloads its template, so a changed path or index shows.
		/// </summary>
		public Core.Page Page
		{
			get { return page; }
			set
			{
				page = value;
				// Both may be fields of the previous page; SelectedFieldChanged is not raised
				// here.
				selectedField = hoverField = null;
				if (image != null)
				{
					image.Dispose();
					image = null;
				}
				templateBoxes.Clear();
				error = null;
				if (page != null)
				{
					try
					{
						// Path is evaluated now, and a non-string result becomes null; any
						// exception leaves image null and its message in error for OnPaint.
						LoadTemplate(page.Path.Evaluate() as string, page.PageIndex);
					}
					catch (Exception ex)
					{
						error = "The page cannot be shown: " + ex.Message;
					}
				}
				UpdateScrollSize();
				Invalidate();
			}
		}

		public Field SelectedField
		{
			get { return selectedField; }
			set
			{
				selectedField = value;
				Invalidate();
			}
		}

		public bool Editable
		{
			get { return editable; }
			set { editable = value; }
		}

		public bool ShowFieldCreationTools
		{
			get { return showFieldCreationTools; }
			set { showFieldCreationTools = value; }
		}

		/// <summary>
		/// Shows a half-inch grid while a new field is drawn.
		/// </summary>
		public bool ShowGridTools
		{
			get { return showGridTools; }
			set { showGridTools = value; }
		}

		public int WidgetCount
		{
			get { return Boxes.Count; }
		}
		#endregion

		#region Loading
		private void LoadTemplate(string path, int index)
		{
			iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(path);
			try
			{
				// iTextSharp numbers pages from 1, while the Docnet call below takes the same
				// index from 0.
				iTextSharp.text.Rectangle box = reader.GetCropBox(index + 1);
				cropLeft = box.Left;
				cropTop = box.Top;
				pageWidth = box.Width;
				pageHeight = box.Height;
				// Positions come in fives: page number, left, bottom, right, top.
				foreach (string name in reader.AcroFields.Fields.Keys)
				{
					float[] p = reader.AcroFields.GetFieldPositions(name);
					for (int i = 0; p != null && i + 4 < p.Length; i += 5)
					{
						if ((int)p[i] == index + 1)
						{
							// For p = {1, 100, 700, 250, 720} on index 0 this gives x 100, top
							// 720, width 150 and height 20.
							templateBoxes.Add(new WidgetBox(name, null, p[i + 1], p[i + 4], p[i + 3] - p[i + 1], p[i + 4] - p[i + 2]));
						}
					}
				}
			}
			finally
			{
				// Closes the reader even when reading the crop box or fields throws; the exception
				// still reaches the Page setter.
				reader.Close();
			}
			using (IDocReader document = DocLib.Instance.GetDocReader(path, new PageDimensions((double)SCALE)))
			using (IPageReader pageReader = document.GetPageReader(index))
			{
				int width = pageReader.GetPageWidth();
				int height = pageReader.GetPageHeight();
				byte[] bgra = pageReader.GetImage(RenderFlags.RenderAnnotations);
				image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				// PDFium's bytes are in the same B, G, R, A order as Format32bppArgb in memory;
				// Math.Min keeps the copy inside both buffers.
				Marshal.Copy(bgra, 0, data.Scan0, Math.Min(bgra.Length, data.Stride * height));
				image.UnlockBits(data);
			}
		}

		/// <summary>
		/// The template's form fields (mapped to the page's child of the same name) and the
		/// widgets of fields drawn in the designer.
		/// </summary>
		private ArrayList Boxes
		{
			get
			{
				// Rebuilt on each call, so added or renamed children show at the next paint;
				// template fields without a child of that name are left out.
				ArrayList boxes = new ArrayList();
				if (page != null)
				{
					foreach (WidgetBox box in templateBoxes)
					{
						Field field = page.Children[box.Name] as Field;
						if (field != null)
						{
							boxes.Add(new WidgetBox(box.Name, field, box.X, box.Top, box.Width, box.Height));
						}
					}
					// Added after the template boxes, so FieldAt, which searches backwards,
					// prefers these where boxes overlap.
					AddWidgets(page, boxes);
				}
				return boxes;
			}
		}

		/// <summary>
		/// Recurses into every child, so fields nested below other nodes are included.
		/// </summary>
		private static void AddWidgets(MergeNode node, ArrayList boxes)
		{
			foreach (MergeNode child in node.Children)
			{
				Field field = child as Field;
				if (field != null)
				{
					foreach (Widget widget in field.Widgets)
					{
						boxes.Add(new WidgetBox(field.Name, field, widget.X, widget.Y, widget.Width, widget.Height));
					}
				}
				AddWidgets(child, boxes);
			}
		}
		#endregion

		#region Drawing
		private float Zoom
		{
			// Fits the page width to the client width minus both margins and a scroll bar: with
			// 646 pixels, a 17 pixel bar and a 612 point page, (646 - 16 - 17) / 612 is about 1.0.
			// The 1f guards against a zero width before a page loads.
			get { return Math.Max(0.05f, (ClientSize.Width - 2 * MARGIN - SystemInformation.VerticalScrollBarWidth) / Math.Max(1f, pageWidth)); }
		}

		private RectangleF ToScreen(float x, float top, float width, float height)
		{
			float zoom = Zoom;
			// Flips PDF y into screen y and adds AutoScrollPosition.Y, which is zero or negative
			// when scrolled.
			return new RectangleF(MARGIN + (x - cropLeft) * zoom, MARGIN + AutoScrollPosition.Y + (cropTop - top) * zoom, width * zoom, height * zoom);
		}

		private void UpdateScrollSize()
		{
			// A width of 0 means no horizontal scrolling; with no image nothing scrolls.
			AutoScrollMinSize = new Size(0, image == null ? 0 : (int)(pageHeight * Zoom) + 2 * MARGIN);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Zoom depends on the width, so the scroll height has to be recomputed on each resize.
			UpdateScrollSize();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			if (image == null)
			{
				g.DrawString(error != null ? error : "No page", Font, SystemBrushes.ControlText, new RectangleF(MARGIN, MARGIN, ClientSize.Width - 2 * MARGIN, ClientSize.Height));
				return;
			}
			RectangleF pageRect = ToScreen(cropLeft, cropTop, pageWidth, pageHeight);
			g.FillRectangle(Brushes.White, pageRect);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, pageRect);
			if (dragging && showGridTools)
			{
				// The grid is drawn only while dragging with ShowGridTools on, every 36 points
				// from the crop box's left and top edges.
				for (float x = GRID; x < pageWidth; x += GRID)
				{
					RectangleF line = ToScreen(cropLeft + x, cropTop, 0, pageHeight);
					g.DrawLine(Pens.Gainsboro, line.Left, line.Top, line.Left, line.Bottom);
				}
				for (float y = GRID; y < pageHeight; y += GRID)
				{
					RectangleF line = ToScreen(cropLeft, cropTop - y, pageWidth, 0);
					g.DrawLine(Pens.Gainsboro, line.Left, line.Top, line.Right, line.Top);
				}
			}
			using (Brush fill = new SolidBrush(Color.FromArgb(48, Color.RoyalBlue)))
			using (Pen selected = new Pen(Color.Blue, 2))
			using (Pen hover = new Pen(Color.Orange, 2))
			{
				foreach (WidgetBox box in Boxes)
				{
					RectangleF r = ToScreen(box.X, box.Top, box.Width, box.Height);
					g.FillRectangle(fill, r);
					// Selection wins over hover when one field is both, and every box of a field
					// is highlighted together.
					Pen pen = box.Field == selectedField ? selected : box.Field == hoverField ? hover : Pens.RoyalBlue;
					g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
				}
			}
			if (dragging)
			{
				using (Pen pen = new Pen(Color.Red))
				{
					pen.DashStyle = DashStyle.Dash;
					g.DrawRectangle(pen, dragRect);
				}
			}
		}
		#endregion

		#region Mouse
		private Field FieldAt(Point point)
		{
			ArrayList boxes = Boxes;
			// Searches from last to first so the box painted on top wins; returns null over empty
			// space.
			for (int i = boxes.Count - 1; i >= 0; i--)
			{
				WidgetBox box = (WidgetBox)boxes[i];
				if (ToScreen(box.X, box.Top, box.Width, box.Height).Contains(point))
				{
					return box.Field;
				}
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Field field = FieldAt(e.Location);
			// A click on empty space also clears an existing selection and raises
			// SelectedFieldChanged.
			if (field != selectedField)
			{
				SelectedField = field;
				FireSelectedFieldChanged();
			}
			// Dragging starts only on empty space, with the left button, and only once a page
			// image is loaded.
			if (field == null && e.Button == MouseButtons.Left && editable && showFieldCreationTools && image != null)
			{
				dragging = true;
				dragStart = e.Location;
				dragRect = Rectangle.Empty;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragging)
			{
				// Normalised so a drag up or left still gives a positive width and height.
				dragRect = Rectangle.FromLTRB(Math.Min(dragStart.X, e.X), Math.Min(dragStart.Y, e.Y), Math.Max(dragStart.X, e.X), Math.Max(dragStart.Y, e.Y));
				Invalidate();
			}
			else
			{
				SetHover(FieldAt(e.Location));
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SetHover(null);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragging)
			{
				dragging = false;
				Invalidate();
				// A drag of 4 pixels or less in either direction counts as a click and creates
				// nothing.
				if (dragRect.Width > 4 && dragRect.Height > 4)
				{
					CreateField(dragRect);
				}
			}
		}

		private void SetHover(Field field)
		{
			if (field != hoverField)
			{
				hoverField = field;
				Invalidate();
				if (FieldHover != null)
				{
					FieldHover(this, new FieldArgs(field));
				}
			}
		}

		/// <summary>
		/// Adds a text field with one widget covering the rectangle, in page points.
		/// </summary>
		private void CreateField(Rectangle r)
		{
			int n = 1;
			// Takes the first free name: with Field1 and Field2 present, n ends at 3. Only direct
			// children are checked.
			while (page.Children.HasDirectChild("Field" + n))
			{
				n++;
			}
			Core.TextBox field = new Core.TextBox("Field" + n);
			Widget widget = field.AddWidget();
			float zoom = Zoom;
			// Reverses ToScreen: at zoom 2 with no scroll, a drag from pixel (48, 108) gives x =
			// cropLeft + 20 and Y = cropTop - 50, the widget's top edge.
			widget.X = cropLeft + (r.Left - MARGIN) / zoom;
			widget.Y = cropTop - (r.Top - MARGIN - AutoScrollPosition.Y) / zoom;
			widget.Width = r.Width / zoom;
			widget.Height = r.Height / zoom;
			// FieldCreated fires after the field is attached, then the field is selected and
			// SelectedFieldChanged follows.
			page.Children.Add(field);
			if (FieldCreated != null)
			{
				FieldCreated(this, new FieldArgs(field));
			}
			SelectedField = field;
			FireSelectedFieldChanged();
		}

		private void FireSelectedFieldChanged()
		{
			if (SelectedFieldChanged != null)
			{
				SelectedFieldChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// One widget rectangle in page points: left, top, width and height.
		/// </summary>
		private class WidgetBox
		{
			public readonly string Name;
			public readonly Field Field;
			public readonly float X, Top, Width, Height;

			public WidgetBox(string name, Field field, float x, float top, float width, float height)
			{
				Name = name;
				Field = field;
				X = x;
				Top = top;
				Width = width;
				Height = height;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The rendered bitmap belongs to the viewer and is released with it.
				if (image != null)
				{
					image.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Name = "PageViewer";
			this.Size = new System.Drawing.Size(262, 353);
		}
		#endregion
	}
}
