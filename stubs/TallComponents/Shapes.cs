// Stands in for the TallComponents PDF library (shapes, pens, brushes, field shapes), handing on to iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using TallComponents.PDF.Brushes;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Pens;
using TallComponents.PDF.Shapes.Fields;

namespace TallComponents.PDF.Pens
{
	public class DashPattern
	{
		internal float Phase;
		internal float[] Pattern;

		public DashPattern(double phase, int[] pattern)
		{
			Phase = (float)phase;
			Pattern = Array.ConvertAll(pattern, i => (float)i);
		}
	}

	public class Pen
	{
		public Color Color;
		public double Width;
		public DashPattern DashPattern;

		public Pen(Color color) : this(color, 1) { }
		public Pen(Color color, double width) : this(color, width, null) { }
		public Pen(Color color, double width, DashPattern dashPattern)
		{
			Color = color; Width = width; DashPattern = dashPattern;
		}
	}
}

namespace TallComponents.PDF.Brushes
{
	public class SolidBrush
	{
		public Color Color;
		public SolidBrush(Color color) { Color = color; }
	}
}

namespace TallComponents.PDF.Shapes
{
	public enum HorizontalAlignment { Left, Center, Right }
	public enum DockStyle { None, Top }
	public enum Compression { None }

	/// <summary>X and Y place the shape in its parent; Rotation turns it clockwise about that point.</summary>
	public abstract class Shape
	{
		public double X, Y, Rotation;
		public DockStyle Dock;
		public virtual double Width { get; set; }
		public virtual double Height { get; set; }

		internal virtual void Draw(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			double r = -Rotation * Math.PI / 180;
			cb.SaveState();
			cb.ConcatCtm((float)Math.Cos(r), (float)Math.Sin(r), (float)-Math.Sin(r), (float)Math.Cos(r), (float)X, (float)Y);
			Paint(cb, ctx, ox + X, oy + Y);
			cb.RestoreState();
		}

		internal abstract void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy);

		internal static void Fill(PdfContentByte cb, Pen pen, SolidBrush brush)
		{
			if (pen != null)
			{
				cb.SetColorStroke(new iTextSharp.text.BaseColor(pen.Color));
				cb.SetLineWidth((float)pen.Width);
				if (pen.DashPattern != null) cb.SetLineDash(pen.DashPattern.Pattern, pen.DashPattern.Phase);
			}
			if (brush != null) cb.SetColorFill(new iTextSharp.text.BaseColor(brush.Color));
			if (pen != null && brush != null) cb.FillStroke();
			else if (pen != null) cb.Stroke();
			else if (brush != null) cb.Fill();
			else cb.NewPath();
		}
	}

	/// <summary>What drawing needs beyond the content: the stamper for new fields and the signatures to make.</summary>
	internal class Ctx
	{
		internal PdfStamper St;
		internal int Page;
		internal List<SignatureField> Sigs;
	}

	public class ShapeCollection : Shape
	{
		internal List<Shape> shapes = new List<Shape>();
		internal double[] box;
		public bool Clip;

		public void Add(Shape shape) { shapes.Add(shape); }

		internal void Render(PdfStamper st, int page, List<SignatureField> sigs, bool visual)
		{
			PdfContentByte cb = st.GetOverContent(page);
			cb.SaveState();
			if (visual)
			{
				// Maps the upright view onto the page as its /Rotate turns it.
				float x = (float)box[0], y = (float)box[1], w = (float)box[2], h = (float)box[3];
				switch ((int)box[4])
				{
					case 90: cb.ConcatCtm(0, 1, -1, 0, x + w, y); break;
					case 180: cb.ConcatCtm(-1, 0, 0, -1, x + w, y + h); break;
					case 270: cb.ConcatCtm(0, -1, 1, 0, x, y + h); break;
					default: cb.ConcatCtm(1, 0, 0, 1, x, y); break;
				}
			}
			Paint(cb, new Ctx { St = st, Page = page, Sigs = sigs }, 0, 0);
			cb.RestoreState();
		}

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			if (Clip)
			{
				cb.Rectangle(0, 0, (float)Width, (float)Height);
				cb.Clip();
				cb.NewPath();
			}
			double top = Height;
			foreach (Shape s in shapes)
			{
				if (s.Dock == DockStyle.Top)
				{
					top -= s.Height;
					s.X = 0;
					s.Y = top;
				}
				s.Draw(cb, ctx, ox, oy);
			}
		}
	}

	public class TextShape : Shape
	{
		public string Text = "";
		public Font Font = Font.Helvetica;
		public double FontSize = 12;
		public Color TextColor = Color.Black;

		/// <summary>Width of the text; height from descent to ascent; Y is the bottom of that box.</summary>
		public override double Width { get { return Font.Width(Text, FontSize); } }
		public override double Height { get { return Font.Ascent(FontSize) - Font.Descent(FontSize); } }

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			MultilineTextShape.Show(cb, Text, Font, FontSize, TextColor, 0, -Font.Descent(FontSize));
		}
	}

	public class Fragment
	{
		public string Text;
		public Font Font;
		public double FontSize;
		public bool PreserveWhiteSpace;
		public Color TextColor = Color.Black;

		public Fragment(string text, Font font, double fontSize)
		{
			Text = text; Font = font; FontSize = fontSize;
		}
	}

	/// <summary>
	/// Text that wraps within Width; Y is the top of the text. A fragment of font size 0 takes the
	/// largest size up to MaxFontSize that fits the Height.
	/// </summary>
	public class MultilineTextShape : Shape
	{
		List<Fragment> fragments = new List<Fragment>();
		public double MaxFontSize = 12;
		public HorizontalAlignment Alignment;
		internal bool wrap = true;

		public List<Fragment> Fragments { get { return fragments; } }

		public double MeasuredHeight
		{
			get
			{
				double h = 0;
				double auto = AutoSize();
				foreach (List<object[]> line in Lines(auto)) h += LineHeight(line, auto)[0];
				return h;
			}
		}

		double AutoSize()
		{
			double lo = 1, hi = MaxFontSize > 0 ? MaxFontSize : 12;
			if (!fragments.Exists(f => f.FontSize == 0)) return hi;
			for (int i = 0; i < 12; i++)
			{
				double mid = (lo + hi) / 2, h = 0;
				foreach (List<object[]> line in Lines(mid)) h += LineHeight(line, mid)[0];
				if (h <= Height) lo = mid; else hi = mid;
			}
			return lo;
		}

		static double Size(Fragment f, double auto) { return f.FontSize == 0 ? auto : f.FontSize; }

		/// <summary>Each line holds runs of {text, fragment, size, width}.</summary>
		List<List<object[]>> Lines(double auto)
		{
			List<List<object[]>> lines = new List<List<object[]>>();
			List<object[]> line = new List<object[]>();
			lines.Add(line);
			double w = 0;
			foreach (Fragment f in fragments)
			{
				double s = Size(f, auto);
				string text = (f.Text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
				if (!wrap) text = text.Replace('\n', ' ');
				if (!f.PreserveWhiteSpace) text = Regex.Replace(text, "[ \t]+", " ");
				foreach (string tok in Regex.Split(text, "(\n| )"))
				{
					if (tok.Length == 0) continue;
					if (tok == "\n" || wrap && tok != " " && w > 0 && w + f.Font.Width(tok, s) > Width)
					{
						while (tok != "\n" && line.Count > 0 && (string)line[line.Count - 1][0] == " ") line.RemoveAt(line.Count - 1);
						lines.Add(line = new List<object[]>());
						w = 0;
						if (tok == "\n") continue;
					}
					if (tok == " " && w == 0 && !f.PreserveWhiteSpace) continue;
					double tw = f.Font.Width(tok, s);
					line.Add(new object[] { tok, f, s, tw });
					w += tw;
				}
			}
			if (lines.Count > 1 && line.Count == 0) lines.Remove(line);
			return lines;
		}

		/// <summary>Height and ascent of a line; an empty line takes the first fragment's.</summary>
		double[] LineHeight(List<object[]> line, double auto)
		{
			double h = 0, a = 0;
			if (line.Count == 0 && fragments.Count > 0) line = new List<object[]> { new object[] { "", fragments[0], Size(fragments[0], auto), 0.0 } };
			foreach (object[] run in line)
			{
				Fragment f = (Fragment)run[1];
				double s = (double)run[2];
				h = Math.Max(h, f.Font.Ascent(s) - f.Font.Descent(s));
				a = Math.Max(a, f.Font.Ascent(s));
			}
			return new double[] { h, a };
		}

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			double auto = AutoSize(), y = 0;
			foreach (List<object[]> line in Lines(auto))
			{
				double[] lh = LineHeight(line, auto);
				double lw = 0;
				foreach (object[] run in line) lw += (double)run[3];
				double x = Alignment == HorizontalAlignment.Center ? (Width - lw) / 2 : Alignment == HorizontalAlignment.Right ? Width - lw : 0;
				foreach (object[] run in line)
				{
					Fragment f = (Fragment)run[1];
					Show(cb, (string)run[0], f.Font, (double)run[2], f.TextColor, x, y - lh[1]);
					x += (double)run[3];
				}
				y -= lh[0];
			}
		}

		internal static void Show(PdfContentByte cb, string text, Font font, double size, Color color, double x, double y)
		{
			cb.BeginText();
			cb.SetFontAndSize(font.Base, (float)size);
			cb.SetColorFill(new iTextSharp.text.BaseColor(color));
			cb.SetTextMatrix((float)x, (float)y);
			cb.ShowText(text);
			cb.EndText();
		}
	}

	/// <summary>Rich text drawn as plain text in the default font: markup is dropped.</summary>
	public class RichTextShape : MultilineTextShape
	{
		string text;
		public Font DefaultFont = Font.Helvetica;
		public double DefaultFontSize = 12;
		public bool Multiline { get { return wrap; } set { wrap = value; } }

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Fragments.Clear();
				Fragments.Add(new Fragment(System.Net.WebUtility.HtmlDecode(Regex.Replace(value ?? "", "<[^>]*>", "")), DefaultFont, DefaultFontSize));
			}
		}
	}

	public class LineShape : Shape
	{
		public double X1, Y1;
		public Pen Pen = new Pen(Color.Black);

		public LineShape() { }
		public LineShape(double x, double y, double x1, double y1, Pen pen)
		{
			X = x; Y = y; X1 = x1; Y1 = y1; Pen = pen;
		}

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			cb.MoveTo(0.0, 0.0);
			cb.LineTo(X1 - X, Y1 - Y);
			Fill(cb, Pen, null);
		}
	}

	public class RectangleShape : Shape
	{
		public Pen Pen = new Pen(Color.Black);
		public SolidBrush Brush;

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			cb.Rectangle(0, 0, (float)Width, (float)Height);
			Fill(cb, Pen, Brush);
		}
	}

	/// <summary>X and Y are the centre.</summary>
	public class EllipseShape : Shape
	{
		public double Rx, Ry;
		public Pen Pen = new Pen(Color.Black);
		public SolidBrush Brush;

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			cb.Ellipse((float)-Rx, (float)-Ry, (float)Rx, (float)Ry);
			Fill(cb, Pen, Brush);
		}
	}

	public class ImageShape : Shape
	{
		Bitmap bitmap;
		public bool KeepAspectRatio;
		public Compression Compression;

		public ImageShape(Bitmap bitmap, bool cache)
		{
			this.bitmap = bitmap;
			Width = bitmap.Width * 0.75;
			Height = bitmap.Height * 0.75;
		}

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			// KeepAspectRatio and Compression are not read here, so the bitmap is always stretched
			// to Width by Height and embedded from a PNG; in TallComponents, KeepAspectRatio keeps
			// the bitmap's proportions.
			cb.AddImage(iTextSharp.text.Image.GetInstance(ms.ToArray()), (float)Width, 0, 0, (float)Height, 0, 0);
		}
	}
}

namespace TallComponents.PDF.Shapes.Fields
{
	/// <summary>Becomes a new form field at its place on the page (rotation of its parents is not applied).</summary>
	public abstract class FieldShape : Shape
	{
		public string Name;
		public bool ReadOnly;
		public double BorderWidth, FontSize;
		public Color BorderColor = Color.Black, BackgroundColor = Color.Transparent, FontColor = Color.Black;
		public Font Font = Font.Helvetica;
		public int Orientation;

		protected FieldShape(double width, double height)
		{
			Width = width;
			Height = height;
		}

		internal override void Draw(PdfContentByte cb, Ctx ctx, double ox, double oy)
		{
			iTextSharp.text.Rectangle r = new iTextSharp.text.Rectangle((float)(ox + X), (float)(oy + Y), (float)(ox + X + Width), (float)(oy + Y + Height));
			PdfFormField ff = Make(ctx, r);
			if (ff != null) ctx.St.AddAnnotation(ff, ctx.Page);
		}

		internal override void Paint(PdfContentByte cb, Ctx ctx, double ox, double oy) { }

		internal abstract PdfFormField Make(Ctx ctx, iTextSharp.text.Rectangle r);

		internal T Setup<T>(T f) where T : BaseField
		{
			f.BorderWidth = (float)BorderWidth;
			f.BorderColor = BorderColor.A == 0 ? null : new iTextSharp.text.BaseColor(BorderColor);
			f.BackgroundColor = BackgroundColor.A == 0 ? null : new iTextSharp.text.BaseColor(BackgroundColor);
			f.TextColor = new iTextSharp.text.BaseColor(FontColor);
			f.FontSize = (float)FontSize;
			f.Font = Font.Base;
			f.Rotation = ((Orientation % 360) + 360) % 360;
			if (ReadOnly) f.Options |= BaseField.READ_ONLY;
			return f;
		}
	}

	public class TextFieldShape : FieldShape
	{
		public string Value;
		public bool Multiline;

		public TextFieldShape(double width, double height) : base(width, height) { }

		internal override PdfFormField Make(Ctx ctx, iTextSharp.text.Rectangle r)
		{
			iTextSharp.text.pdf.TextField f = Setup(new iTextSharp.text.pdf.TextField(ctx.St.Writer, r, Name));
			f.Text = Value;
			if (Multiline) f.Options |= BaseField.MULTILINE;
			return f.GetTextField();
		}
	}

	public class CheckBoxFieldShape : FieldShape
	{
		public bool Value;

		public CheckBoxFieldShape(double width, double height) : base(width, height) { }

		internal override PdfFormField Make(Ctx ctx, iTextSharp.text.Rectangle r)
		{
			RadioCheckField f = Setup(new RadioCheckField(ctx.St.Writer, r, Name, "Yes"));
			f.CheckType = RadioCheckField.TYPE_CROSS;
			f.Checked = Value;
			return f.CheckField;
		}
	}

	public class PushButtonFieldShape : FieldShape
	{
		public string Caption;

		public PushButtonFieldShape(double width, double height) : base(width, height) { }

		internal override PdfFormField Make(Ctx ctx, iTextSharp.text.Rectangle r)
		{
			PushbuttonField f = Setup(new PushbuttonField(ctx.St.Writer, r, Name));
			f.Text = Caption;
			return f.Field;
		}
	}

	/// <summary>An empty signature field; it is signed when the document is written if it has a handler.</summary>
	public class SignatureFieldShape : FieldShape
	{
		public string ContactInfo, Location, Reason;
		public DigitalSignatures.SignatureHandler SignatureHandler;

		public SignatureFieldShape(double width, double height) : base(width, height) { }

		internal override PdfFormField Make(Ctx ctx, iTextSharp.text.Rectangle r)
		{
			ctx.St.AddSignature(Name, ctx.Page, r.Left, r.Bottom, r.Right, r.Top);
			if (SignatureHandler != null)
			{
				ctx.Sigs.Add(new SignatureField { ContactInfo = ContactInfo, Location = Location, Reason = Reason, SignatureHandler = SignatureHandler, name = Name });
			}
			return null;
		}
	}
}
