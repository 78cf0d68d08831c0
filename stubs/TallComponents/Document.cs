// Stands in for the TallComponents PDF library (documents, pages, fonts), handing on to iTextSharp.LGPLv2.Core.
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;

namespace TallComponents.PDF
{
	public class Document
	{
		internal byte[] data;
		PageCollection pages;
		public string Creator, Author, Title, Subject, Keywords;

		public Document()
		{
			pages = new PageCollection();
		}

		/// <summary>Reads a whole PDF; each page lists the widgets of the form fields on it.</summary>
		public Document(BinaryReader reader) : this()
		{
			MemoryStream ms = new MemoryStream();
			if (reader.BaseStream.CanSeek) reader.BaseStream.Position = 0;
			reader.BaseStream.CopyTo(ms);
			data = ms.ToArray();
			PdfReader rd = new PdfReader(data);
			for (int i = 1; i <= rd.NumberOfPages; i++)
			{
				pages.Add(new Page(this, i, rd));
			}
			AcroFields af = rd.AcroFields;
			foreach (KeyValuePair<string, AcroFields.Item> kv in af.Fields)
			{
				Field f = Field.Create(af, kv.Key, kv.Value);
				for (int k = 0; f != null && k < kv.Value.Size; k++)
				{
					Widget w = new Widget(f, kv.Value.GetWidget(k).GetAsArray(PdfName.Rect));
					f.Widgets.Add(w);
					pages[kv.Value.GetPage(k) - 1].Widgets.Add(w);
				}
			}
		}

		public PageCollection Pages { get { return pages; } }

		public void Write(BinaryWriter writer)
		{
			writer.Write(Build());
			writer.Flush();
		}

		/// <summary>
		/// Stamps each page's source PDF with its field values, flattening and overlays, keeps that
		/// page alone, joins the pages with their fields, then sets the info and signs.
		/// </summary>
		byte[] Build()
		{
			List<SignatureField> sigs = new List<SignatureField>();
			MemoryStream ms = new MemoryStream();
			PdfCopyFields copy = new PdfCopyFields(ms);
			foreach (Page p in pages)
			{
				MemoryStream o = new MemoryStream();
				PdfStamper st = new PdfStamper(new PdfReader(p.Source.data), o);
				st.RotateContents = false;
				AcroFields af = st.AcroFields;
				List<Field> done = new List<Field>();
				foreach (Widget w in p.Widgets)
				{
					Field f = w.Field;
					if (done.Contains(f)) continue;
					done.Add(f);
					if (f.set) af.SetField(f.FullName, f.Value ?? "");
					// One Flatten widget here flattens the whole field on this page, because
					// PartialFormFlattening works by field name, while Persistency is set on each
					// widget.
					if (f.Widgets.Exists(x => x.Persistency == WidgetPersistency.Flatten))
					{
						st.PartialFormFlattening(f.FullName);
						st.FormFlattening = true;
					}
					else if (f is SignatureField && ((SignatureField)f).SignatureHandler != null && !sigs.Exists(x => x.FullName == f.FullName))
					{
						sigs.Add((SignatureField)f);
					}
				}
				p.Overlay.Render(st, p.Number, sigs, false);
				p.VisualOverlay.Render(st, p.Number, sigs, true);
				st.Close();
				copy.AddDocument(new PdfReader(o.ToArray()), new List<int> { p.Number });
			}
			copy.Close();
			byte[] b = Stamp(ms.ToArray(), null);
			foreach (SignatureField s in sigs)
			{
				b = Stamp(b, s);
			}
			return b;
		}

		byte[] Stamp(byte[] b, SignatureField s)
		{
			MemoryStream o = new MemoryStream();
			PdfReader rd = new PdfReader(b);
			PdfStamper st = s == null ? new PdfStamper(rd, o) : PdfStamper.CreateSignature(rd, o, '\0', null, true);
			if (s == null)
			{
				System.util.NullValueDictionary<string, string> info = new System.util.NullValueDictionary<string, string>();
				info["Title"] = Title; info["Author"] = Author; info["Subject"] = Subject;
				info["Keywords"] = Keywords; info["Creator"] = Creator;
				st.MoreInfo = info;
			}
			else
			{
				PdfSignatureAppearance sap = st.SignatureAppearance;
				sap.Acro6Layers = true;
				DigitalSignatures.PKCS12Store ks = s.SignatureHandler.Store;
				sap.SetCrypto(ks.Key, ks.Chain, null, PdfSignatureAppearance.WincerSigned);
				sap.Reason = s.Reason; sap.Location = s.Location; sap.Contact = s.ContactInfo;
				sap.SetVisibleSignature(s.FullName);
			}
			st.Close();
			return o.ToArray();
		}
	}

	public class PageCollection : List<Page>
	{
		public new Page this[int index] { get { return index >= 0 && index < Count ? base[index] : null; } }

		/// <summary>Appends a copy of the page with the current state of its fields.</summary>
		public Page Append(Page page)
		{
			Page p = new Page(page);
			Add(p);
			return p;
		}
	}

	public class Page
	{
		internal Document Source;
		internal int Number;
		ShapeCollection overlay = new ShapeCollection(), visualOverlay = new ShapeCollection();
		List<Widget> widgets = new List<Widget>();

		internal Page(Document source, int number, PdfReader rd)
		{
			Source = source;
			Number = number;
			iTextSharp.text.Rectangle m = rd.GetPageSize(number), c = rd.GetCropBox(number);
			overlay.Width = m.Width;
			overlay.Height = m.Height;
			int r = rd.GetPageRotation(number);
			bool turn = r == 90 || r == 270;
			visualOverlay.Width = turn ? c.Height : c.Width;
			visualOverlay.Height = turn ? c.Width : c.Height;
			visualOverlay.box = new double[] { c.Left, c.Bottom, c.Width, c.Height, r };
		}

		internal Page(Page p)
		{
			Source = p.Source;
			Number = p.Number;
			overlay.Width = p.overlay.Width; overlay.Height = p.overlay.Height;
			visualOverlay.Width = p.visualOverlay.Width; visualOverlay.Height = p.visualOverlay.Height;
			visualOverlay.box = p.visualOverlay.box;
			overlay.shapes.AddRange(p.overlay.shapes);
			visualOverlay.shapes.AddRange(p.visualOverlay.shapes);
			Dictionary<Field, Field> map = new Dictionary<Field, Field>();
			foreach (Widget w in p.widgets)
			{
				Field f;
				if (!map.TryGetValue(w.Field, out f)) map[w.Field] = f = w.Field.Copy();
				Widget c = w.Copy(f);
				f.Widgets.Add(c);
				widgets.Add(c);
			}
		}

		public ShapeCollection Overlay { get { return overlay; } }
		/// <summary>Drawn in the page's upright view, whatever its rotation.</summary>
		public ShapeCollection VisualOverlay { get { return visualOverlay; } }
		public List<Widget> Widgets { get { return widgets; } }
	}

	public class Font
	{
		internal BaseFont Base;

		Font(string name)
		{
			Base = BaseFont.CreateFont(name, BaseFont.WINANSI, false);
		}

		internal double Ascent(double size) { return Base.GetFontDescriptor(BaseFont.ASCENT, (float)size); }
		internal double Descent(double size) { return Base.GetFontDescriptor(BaseFont.DESCENT, (float)size); }
		internal double Width(string s, double size) { return Base.GetWidthPoint(s, (float)size); }

		public static Font Helvetica { get { return new Font(BaseFont.HELVETICA); } }
		public static Font HelveticaBold { get { return new Font(BaseFont.HELVETICA_BOLD); } }
		public static Font HelveticaItalic { get { return new Font(BaseFont.HELVETICA_OBLIQUE); } }
		public static Font HelveticaBoldItalic { get { return new Font(BaseFont.HELVETICA_BOLDOBLIQUE); } }
		public static Font Courier { get { return new Font(BaseFont.COURIER); } }
		public static Font CourierBold { get { return new Font(BaseFont.COURIER_BOLD); } }
		public static Font CourierItalic { get { return new Font(BaseFont.COURIER_OBLIQUE); } }
		public static Font CourierBoldItalic { get { return new Font(BaseFont.COURIER_BOLDOBLIQUE); } }
		public static Font TimesRoman { get { return new Font(BaseFont.TIMES_ROMAN); } }
		public static Font TimesBold { get { return new Font(BaseFont.TIMES_BOLD); } }
		public static Font TimesItalic { get { return new Font(BaseFont.TIMES_ITALIC); } }
		public static Font TimesBoldItalic { get { return new Font(BaseFont.TIMES_BOLDITALIC); } }
	}
}
