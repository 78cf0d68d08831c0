using System;
using System.Drawing;

using GarbeNo.PDFMergician.Expressions;

using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;
using TallComponents.PDF.Shapes.Fields;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for PushButton.
	/// </summary>
	[KitFieldType(typeof(ButtonField))]
	//
	// Note that at this point we know for certain that ButtonFields are push buttons, 
	// since RadioButtonField inherits from ButtonField.
	//
	public class PushButton : Field
	{
        #region Fields

		ComplexTextExpression text;

		/// <summary>
		/// When set, the image is used instead of the caption, and a failed image throws so that
		/// text is not drawn in its place.
		/// </summary>
		SimpleImageExpression imageExpression = null;
        #endregion
        #region Constructors and Destructor        

		public PushButton()
		{
			Text = new ComplexTextExpression();
		}

		public PushButton(string name) : this()
		{
			Name = name;
		}

        #endregion
        #region Properties

		/// <summary>
		/// Optional image expression. If we get a bitmap from this,
		/// the expression will be used instead of the text expression...
		/// </summary>
		public SimpleImageExpression ImageExpression
		{
			get
			{
				return imageExpression;
			}
			set 
			{
				imageExpression = value;
                if(imageExpression != null)
                {
                    imageExpression.ExpressionResolver = this;
                }
				
				SetDirty();
			}
		}
		/// <summary>
		/// Gets and sets the text to be placed on the PushButton.
		/// </summary>
		public ComplexTextExpression Text
		{	
			get    
		    {
		        return text;
		    }
			set   
		    {
		        text = value;
                if(text != null)
                {
                    text.ExpressionResolver = this;
                }
				SetDirty();
		    }
		}
		
		/// <summary>
		/// Return the expression...
		/// </summary>
		public override Expression Expression
		{
			get
			{
				return Text;
			}
		}

        #endregion
        #region Methods

		/// <summary>
		/// Creates a push button specific subclass of widget.
		/// </summary>
		override protected Widget CreateWidget()
		{
			return new PushButtonWidget();
		}
		/// <summary>
		/// Applies a link between this merge node and the source document.
		/// </summary>
		protected override void MergeField()
		{
			try
            {
				//
                // Link the field name to a field in the source document
				//
                TallComponents.PDF.Forms.ButtonField targetField = 
					getTargetField(Name) as TallComponents.PDF.Forms.ButtonField;
                
				//
				// If this is an image, get the actual bitmap now. We might need to
				// do things differently if it is not...
				//
				Bitmap bitmap = null;
				if (null != imageExpression ) 
				{
					bitmap = imageExpression.Evaluate() as Bitmap;
					
					// A null or non-Bitmap result becomes an exception, which the catch below
					// logs; nothing is drawn for this button then.
					if ( null == bitmap ) 
						throw new ExpressionResolverException("Bitmap not found");
				}

				string textValue = Text.Evaluate() as string;
				if (null != targetField)
                {
					if( null != bitmap )
					{
						// Flattened with the true flag before the image is placed over each widget
						// of the field.
						ApplyFlatten(targetField, true);
						PlaceBitmap(targetField, bitmap);
					}
					else
					{
						ApplyFlatten(targetField);
					}
				}
                else
				{
					if (HasWidgets)
					{
						foreach (Widget widget in Widgets)
						{
							if (null != bitmap )
							{
                                PlaceBitmap(widget, bitmap);
							}
							else
							{
								PlaceWidget(widget, textValue);
							}

						}
                    }
                    else
                    {
						Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");                    
                    }
                }
            }
            catch (Exception e)
            {
                Log(e);                
            }
		}

		/// <summary>
		/// Place the bitmap in the widget scaled up so it fits inside the widget
		/// and maintains it's aspect ratio. The image will be anchored at the widget
		/// lower left corner.
		/// </summary>
		private void PlaceBitmap(Widget widget, Bitmap bitmap)
		{
			float left = widget.Left;
            float bottom = widget.Bottom;

			//
			// Create the border as before. Using a shape collection with scaling might
			// cause problems in some versions of Acrobat Reader, so use these helpers..
			//
			AddTargetPageShape(CreateShapes.addBorderShapes(widget, left, bottom));
			// The image is drawn in a second rotated frame over the border shapes, because scaling
			// a shape collection causes problems in some readers.
			ShapeCollection collection = CreateShapes.createMasterShapes(widget, 
				widget.Left, widget.Bottom);
                        
			ImageShape imageShape = new ImageShape(bitmap, true);
			imageShape.KeepAspectRatio = false;
			imageShape.Compression = Compression.None;

			double borderWidth = widget.BorderWidth;
			if (widget.BorderColor == System.Drawing.Color.Transparent && borderWidth > 1)
				borderWidth = 1;
			else if(BorderStyle._3D == widget.BorderStyle || BorderStyle._3DBevel == widget.BorderStyle)
				borderWidth = 2 * borderWidth;

			double fieldWidth = collection.Width - 2 * borderWidth;
			double fieldHeight = collection.Height - 2 * borderWidth;
			ScaleBitmap(borderWidth, borderWidth, fieldWidth, fieldHeight, bitmap, imageShape);
		
	
			collection.Add(imageShape);
			AddTargetPageShape(collection);
		}
		/// <summary>
		/// Place the text on the widget
		/// </summary>
		private void PlaceWidget(Widget widget, string text) 
		{
			//
			// Place text as a push button field shape
			//
			PushButtonFieldShape pushButtonFieldShape = 
				new PushButtonFieldShape(widget.Width, widget.Height);

			InitializeShape(pushButtonFieldShape, widget);
			pushButtonFieldShape.Caption = text;
			
			AddTargetPageShape(pushButtonFieldShape);
		}

		/// <summary>
		/// Places the image at each widget's page rectangle with no rotated frame or border inset.
		/// </summary>
		private void PlaceBitmap(TallComponents.PDF.Forms.Field targetField, Bitmap bitmap)
		{
			foreach (TallComponents.PDF.Forms.Widget widget in targetField.Widgets)
            {
                ImageShape imageShape = new ImageShape(bitmap, true);
                imageShape.KeepAspectRatio = false;
                imageShape.Compression = Compression.None;
                
                double fieldWidth = widget.Right - widget.Left;
                double fieldHeight = widget.Top - widget.Bottom;
               
				ScaleBitmap(widget.Left, widget.Bottom, fieldWidth, fieldHeight, bitmap, imageShape);
                AddTargetPageShape(imageShape);                
            }
		}	
		/// <summary>
		/// Calculate the scale to adjust the fieldWidth and fieldHeight to fit the bitmap, and perform the stretching.
		/// </summary>
		private void ScaleBitmap(double fieldLeft, double fieldBottom, double fieldWidth, 
			double fieldHeight, Bitmap bitmap, ImageShape imageShape)
		{
			// Ratios are height over width. A taller bitmap fills the height and is centred
			// across; otherwise it fills the width and is centred up and down. A 100 x 200 bitmap
			// in a 60 x 60 field becomes 30 x 60 at x offset 15. A zero field width gives an
			// infinite field ratio.
			double bitmapAspect = (double)bitmap.Height / (double)bitmap.Width;
			double fieldAspect = fieldHeight / fieldWidth;
                
			if (bitmapAspect > fieldAspect)
			{
				imageShape.Height = fieldHeight;
				imageShape.Width = fieldHeight / bitmapAspect;
                    
				imageShape.X = fieldLeft + (fieldWidth - imageShape.Width) / 2;
				imageShape.Y = fieldBottom;
			}
			else
			{
				imageShape.Height = fieldWidth * bitmapAspect;
				imageShape.Width = fieldWidth;
				imageShape.X = fieldLeft;
				imageShape.Y = fieldBottom + (fieldHeight - imageShape.Height) / 2;
			}
		}
		/// <summary>
		/// Generates a preview of the media dependant on this node.
		/// </summary>
		/// <param name="mergeNode">Current merge node. If this is not the merge node you need a preview it is supposed to walk through all its children to 
		/// reach the one you need a preview of</param>
		public override void Preview(MergeNode mergeNode)
		{
			// If the merge node passed is this node do whatever you have to
			// to satisfy the need for a preview (usually some type of a merge)
			if (Equals(mergeNode))
            {
				if (null != imageExpression)
				{
					imageExpression.Evaluate();
				}
            }
			else
            {
                // Traverse all children of this node until a preview is
                // generated.
				Children.Preview(mergeNode);                
            }
			
		}
        #endregion
	}
	/// <summary>
	/// Used to preview widgets that only have text, no need to allocate bitmap expressions in that case..
	/// </summary>
	public class PushButtonWidget : Widget
	{
		public PushButtonWidget()
		{
		}
	}
}
