/*
 * Holds the placement and appearance of one on-page occurrence of a field, which is used when the
 * output has no matching form field. Y is the top edge, so Bottom and the placed shape position
 * both subtract Height. Most setters notify the owning Field through SetDirty, and the Field's
 * Widgets setter assigns that owner via SetField. The Apply overloads copy position and styling
 * onto PDF library shapes. Colors are serialized as "A,R,G,B" strings through the ARGB properties,
 * while the Color properties themselves are excluded from XML.
 */
using System;
using System.Xml.Serialization;
using TallComponents.PDF;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;
using TallComponents.PDF.Shapes.Fields;
using System.Drawing;

using GarbeNo.Common.PdfKit;

namespace GarbeNo.PDFMergician.Core
{
    /// <summary>
    /// Lets the XML serializer read and write these subclasses where a Widget is declared.
    /// </summary>
    [XmlInclude(typeof(GarbeNo.PDFMergician.Core.CheckBoxWidget))]
    [XmlInclude(typeof(GarbeNo.PDFMergician.Core.PushButtonWidget))]
    [XmlInclude(typeof(GarbeNo.PDFMergician.Core.TextBoxWidget))]
    [XmlInclude(typeof(GarbeNo.PDFMergician.Core.SignatureWidget))]
	public abstract class Widget
	{
        /// <summary>
        /// The owner, set by Field.Widgets; while null, SetDirty does nothing.
        /// </summary>
        private Field field;
        private float x;
        private float y;
        private float width;
        private float height;
        private int borderWidth;
        /// <summary>
        /// Defaults are a transparent background, black border and font, and the Courier font name.
        /// </summary>
        private Color backgroundColor = Color.Transparent;
        private Color borderColor = Color.Black;
        private Color fontColor = Color.Black;
        private double fontSize;
        private string fontName = "Courier";
        private TallComponents.PDF.Shapes.HorizontalAlignment horizontalAlignment;
        private TallComponents.PDF.Forms.VerticalAlignment verticalAlignment;
        private TallComponents.PDF.Forms.BorderStyle borderStyle;
        private int orientation;
		
        public Widget()
		{
		}

        public float X
        {
            get
            {
                return x;
            }
            set
            {
                // Comparing before assigning keeps an unchanged value from marking the owner
                // dirty.
                if (x != value)
                {
                    x = value;
                    SetDirty();
                }
            }
        }

        public float Y
        {
            get
            {
                return y;
            }
            set
            {
                if (y != value)
                {
                    y = value;
                    SetDirty();
                }
            }
        }


        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width != value)
                {
                    width = value;
                    SetDirty();
                }
            }
        }

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height != value)
                {
                    height = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Derived edges: for X 100, Y 700, Width 50 and Height 20, Left is 100, Right 150, Top 700
        /// and Bottom 680.
        /// </summary>
        public float Left
        {
            get
            {
                return X;
            }
        }

        public float Right
        {
            get
            {
                return X + Width;
            }
        }

        public float Top
        {
            get
            {
                return Y;
            }
        }

        public float Bottom
        {
            get
            {
                return Y - Height;
            }
        }


        /// <summary>
        /// A Color is not written to XML directly; BackgroundColorARGB carries it instead.
        /// </summary>
        [XmlIgnore]
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// For example, opaque red serializes as "255,255,0,0"; setting the string goes through
        /// BackgroundColor, so the change check and dirty marking apply.
        /// </summary>
        public string BackgroundColorARGB
        {
            get
            {
                return ToArgb(BackgroundColor);
            }
            set
            {
                BackgroundColor = FromArgb(value);
            }
        }

        public int BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                if (borderWidth != value)
                {
                    borderWidth = value;
                    SetDirty();
                }
            }
        }

        [XmlIgnore]
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    SetDirty();
                }
            }
        }

        public string BorderColorARGB
        {
            get
            {
                return ToArgb(BorderColor);
            }
            set
            {
                BorderColor = FromArgb(value);
            }
        }

        [XmlIgnore]
        public Color FontColor
        {
            get
            {
                return fontColor;
            }
            set
            {
                if (fontColor != value)
                {
                    fontColor = value;
                    SetDirty();
                }
            }
        }

        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    SetDirty();
                }
            }
        }

        public string FontName
        {
            get
            {
                return fontName;
            }
            set
            {
                if (fontName != value)
                {
                    fontName = value;
                    SetDirty();
                }
            }
        }
        /// <summary>
        /// Resolved through FontMapper from FontName on every access rather than being stored.
        /// </summary>
        public TallComponents.PDF.Font Font
        {
            get
            {
                return FontMapper.GetFont(FontName);
            }
        }

        public string FontColorARGB
        {
            get
            {
                return ToArgb(FontColor);
            }
            set
            {
                FontColor = FromArgb(value);
            }
        }

        public TallComponents.PDF.Shapes.HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return horizontalAlignment;
            }
            set
            {
                horizontalAlignment = value;
            }
        }

        public TallComponents.PDF.Forms.VerticalAlignment VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
            set
            {
                verticalAlignment = value;
            }
        }


        public TallComponents.PDF.Forms.BorderStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }
            set
            {
                borderStyle = value;
            }
        }

        public int Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
            }
        }

        /// <summary>
        /// The PDF shape is positioned by its lower-left corner, so Y is moved down by Height: Y
        /// 700 with Height 20 places the shape at 680.
        /// </summary>
        internal void Apply(TallComponents.PDF.Shapes.Shape shape)
        {
            shape.X = X;
            shape.Y = Y - Height;
        }

        internal void Apply(TallComponents.PDF.Shapes.Fields.FieldShape shape)
        {
            // The cast selects the Shape overload for position instead of calling this overload
            // again.
            Apply((TallComponents.PDF.Shapes.Shape)shape);
            shape.BorderWidth = BorderWidth;
            shape.BorderColor = BorderColor;
            shape.BackgroundColor = BackgroundColor;
            shape.FontColor = this.FontColor;
            shape.FontSize = this.FontSize;
            // The font is looked up by name at apply time, so a FontName change takes effect on
            // the next shape.
            shape.Font = FontMapper.GetFont(FontName);
            shape.Orientation = Orientation;
        }

        internal Field GetField()
        {
            return field;
        }

        internal void SetField(Field field)
        {
            this.field = field;
        }

        /// <summary>
        /// Forwards the change to the owning field so the containing node is marked as modified.
        /// </summary>
        protected void SetDirty()
        {
            if (field != null)
            {
                field.SetDirty();
            }
        }

        protected static string ToArgb(Color c)
        {
            // Alpha comes first, in the same order that FromArgb reads back.
            return String.Format("{0},{1},{2},{3}", c.A, c.R, c.G, c.B);
        }

        protected static Color FromArgb(string argb)
        {
            // Exactly four comma-separated integers are expected: fewer parts or a non-integer
            // part throw, a component outside 0 to 255 makes Color.FromArgb throw, and extra parts
            // are ignored.
            string[] ints = argb.Split(',');
            int a = int.Parse(ints[0]);
            int r = int.Parse(ints[1]);
            int g = int.Parse(ints[2]);
            int b = int.Parse(ints[3]);
            return Color.FromArgb(a, r, g, b);
        }

    }
    /// <summary>
    /// The concrete widget type that CheckBox creates and casts to; it adds nothing to the base.
    /// </summary>
    public class CheckBoxWidget : Widget
    {
    }
}
