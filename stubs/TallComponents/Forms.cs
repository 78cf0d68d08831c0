// Stands in for the TallComponents PDF library (form fields and widgets), handing on to iTextSharp.LGPLv2.Core.
using System.Collections.Generic;
using iTextSharp.text.pdf;
using TallComponents.PDF.DigitalSignatures;

namespace TallComponents.PDF.Forms
{
	public enum WidgetPersistency { Normal, Flatten }
	public enum VerticalAlignment { Top, Middle, Bottom }
	public enum BorderStyle { Solid, Dashed, Underline, _3D, _3DBevel }

	public abstract class Field
	{
		internal string name;
		string value;
		internal bool set;
		List<Widget> widgets = new List<Widget>();

		public string FullName { get { return name; } }
		public string Value { get { return value; } set { this.value = value; set = true; } }
		public List<Widget> Widgets { get { return widgets; } }

		internal Field Copy()
		{
			Field f = (Field)MemberwiseClone();
			f.widgets = new List<Widget>();
			return f;
		}

		/// <summary>Makes the field of the type that iTextSharp reports; null for other kinds.</summary>
		internal static Field Create(AcroFields af, string name, AcroFields.Item item)
		{
			Field f = null;
			switch (af.GetFieldType(name))
			{
				case AcroFields.FIELD_TYPE_TEXT: f = new TextField(); break;
				case AcroFields.FIELD_TYPE_PUSHBUTTON: f = new ButtonField(); break;
				case AcroFields.FIELD_TYPE_SIGNATURE: f = new SignatureField(); break;
				case AcroFields.FIELD_TYPE_LIST: f = new ListBoxField(); break;
				case AcroFields.FIELD_TYPE_CHECKBOX:
					CheckBoxField c = new CheckBoxField();
					foreach (string s in af.GetAppearanceStates(name)) if (s != "Off") c.OnValue = s;
					f = c;
					break;
				case AcroFields.FIELD_TYPE_COMBO:
					DropDownListField d = new DropDownListField();
					foreach (string s in af.GetListOptionExport(name)) d.Options.Add(new Option(s));
					f = d;
					break;
				case AcroFields.FIELD_TYPE_RADIOBUTTON:
					RadioButtonField r = new RadioButtonField();
					foreach (PdfDictionary w in item.Widgets)
					{
						PdfDictionary ap = w.GetAsDict(PdfName.Ap);
						ap = ap == null ? null : ap.GetAsDict(PdfName.N);
						if (ap != null) foreach (PdfName n in ap.Keys)
						{
							string s = PdfName.DecodeName(n.ToString());
							if (s != "Off" && !r.Options.Exists(o => o.ExportName == s)) r.Options.Add(new Option(s));
						}
					}
					f = r;
					break;
			}
			if (f != null)
			{
				f.name = name;
				f.value = af.GetField(name);
			}
			return f;
		}
	}

	public class TextField : Field { }
	public class ListBoxField : Field { }

	/// <summary>A push button; radio buttons derive from it.</summary>
	public class ButtonField : Field { }

	public class RadioButtonField : ButtonField
	{
		OptionCollection options = new OptionCollection();
		public OptionCollection Options { get { return options; } }
	}

	public class DropDownListField : Field
	{
		OptionCollection options = new OptionCollection();
		public OptionCollection Options { get { return options; } }
	}

	public class CheckBoxField : Field
	{
		string on = "Yes";
		public string OnValue { get { return on; } internal set { on = value; } }
		public string OffValue { get { return "Off"; } }
	}

	public class SignatureField : Field
	{
		public string ContactInfo, Location, Reason;
		public SignatureHandler SignatureHandler;
	}

	public class Option
	{
		string exportName;
		internal Option(string exportName) { this.exportName = exportName; }
		public string ExportName { get { return exportName; } }
	}

	public class OptionCollection : List<Option> { }

	public class Widget
	{
		Field field;
		double[] r;
		public WidgetPersistency Persistency;

		internal Widget(Field field, PdfArray rect)
		{
			this.field = field;
			r = new double[4];
			for (int i = 0; i < 4; i++) r[i] = rect.GetAsNumber(i).DoubleValue;
		}

		internal Widget Copy(Field f)
		{
			Widget w = (Widget)MemberwiseClone();
			w.field = f;
			return w;
		}

		public Field Field { get { return field; } }
		public double Left { get { return System.Math.Min(r[0], r[2]); } }
		public double Right { get { return System.Math.Max(r[0], r[2]); } }
		public double Bottom { get { return System.Math.Min(r[1], r[3]); } }
		public double Top { get { return System.Math.Max(r[1], r[3]); } }
	}
}
