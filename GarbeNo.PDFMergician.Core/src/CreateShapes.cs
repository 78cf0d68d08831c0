/*
 * Builds the TallComponents shape trees that draw form-field widgets as fixed page content:
 * borders and backgrounds, single-line, multi-line and rich text, and list entries. All builders
 * except addTextBoxShapes start from createMasterShapes, which sizes and places a clipping
 * collection on the widget rectangle and rotates it against the widget orientation; later shapes
 * are placed in that collection's local coordinates. The text builders nest a second clipping
 * collection, inset by an adjusted border width, so text cannot paint over the border. Builders
 * return null for null or empty content, and addBorderShapes returns null for zero border width,
 * so callers must check the result before adding it.
 */
using System;
using System.Drawing;

using TallComponents.PDF.Brushes;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Pens;
using TallComponents.PDF.Shapes;
using TallComponents.PDF.Shapes.Fields;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for CreateShapes.
	/// </summary>
	internal class CreateShapes
	{
		/// <summary>
		/// Only static builders are exposed, so the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private CreateShapes()
		{}
		#region Create Method
		/// <summary>
		/// Returns the widget's rectangular border and background fill in a collection placed at
		/// left and bottom, or null when the widget border width is zero, in which case no
		/// background is drawn either.
		/// </summary>
		internal static ShapeCollection addBorderShapes(Widget activeWidget, double left, double bottom)
		{
			double borderWidth = activeWidget.BorderWidth;

			if(borderWidth == 0)
				return null;

			ShapeCollection collection = createMasterShapes(activeWidget, left, bottom);

			// A transparent border counts as zero width, so the rectangle and its fill reach the
			// collection edge instead of leaving an unpainted gap.
			if(activeWidget.BorderColor == System.Drawing.Color.Transparent)
				borderWidth = 0;

			// Underline style strokes only a bottom line; the rectangle added below still gets the
			// background brush but no pen.
			if(TallComponents.PDF.Forms.BorderStyle.Underline == activeWidget.BorderStyle)
			{
				LineShape lineShape = new LineShape();
				lineShape.X = 0;
				// Raising the line by half its width keeps its stroke, which is centred on the
				// path, inside the clipped collection; a width of 2 puts the line at y 1, so the
				// stroke covers 0 to 2.
				lineShape.Y = borderWidth/2;
				lineShape.X1 = collection.Width;
				lineShape.Y1 = lineShape.Y;
				lineShape.Pen = activeWidget.BorderColor == System.Drawing.Color.Transparent ? null : new TallComponents.PDF.Pens.Pen(activeWidget.BorderColor, borderWidth); 
				collection.Add(lineShape);
			}

			RectangleShape rectangleShape = new RectangleShape();
			collection.Add(rectangleShape);
          
			// Insetting by half the border and shrinking by a full border keeps the centred stroke
			// inside the clip: with width 20 and border 2 the rectangle spans 1 to 19, so its
			// stroke covers 0 to 20.
			rectangleShape.X = borderWidth / 2;													
			rectangleShape.Y = borderWidth / 2;
			rectangleShape.Width = collection.Width - borderWidth;
			rectangleShape.Height = collection.Height - borderWidth;

			if(TallComponents.PDF.Forms.BorderStyle.Underline != activeWidget.BorderStyle)
			{
				if(activeWidget.BorderColor == System.Drawing.Color.Transparent)
				{
					rectangleShape.Pen = null;
				}
				else if(TallComponents.PDF.Forms.BorderStyle.Dashed == activeWidget.BorderStyle)
				{
					// The dash array {3} with phase 0 gives 3 units on and 3 units off.
					rectangleShape.Pen = new TallComponents.PDF.Pens.Pen(activeWidget.BorderColor, borderWidth, new DashPattern(0, new int[]{3}));
				}
				else
				{
					rectangleShape.Pen = new TallComponents.PDF.Pens.Pen(activeWidget.BorderColor, borderWidth);
				}
			}
            rectangleShape.Brush = (activeWidget.BackgroundColor == System.Drawing.Color.Transparent ? null : new TallComponents.PDF.Brushes.SolidBrush(activeWidget.BackgroundColor));

			return collection;
		}

		/// <summary>
		/// Draws the same border and background as an ellipse inscribed in the widget; unlike
		/// addBorderShapes it does not return null for a zero border width.
		/// </summary>
		internal static ShapeCollection addBorderShapesRound(Widget activeWidget, double left, double bottom)
		{
			ShapeCollection shapeCollection = createMasterShapes(activeWidget, left, bottom);

			double borderWidth = activeWidget.BorderWidth;

			if(activeWidget.BorderColor == System.Drawing.Color.Transparent)
				borderWidth = 0;

			EllipseShape ellipseShape = new EllipseShape();
			shapeCollection.Add(ellipseShape);

			// The ellipse is placed by its centre and radii, so the radii lose half the border to
			// keep the stroke inside the clip; a width of 40 with border 2 gives Rx 19.
			ellipseShape.X = shapeCollection.Width / 2;
			ellipseShape.Y = shapeCollection.Height / 2;
			ellipseShape.Rx = (shapeCollection.Width - borderWidth) / 2;
			ellipseShape.Ry = (shapeCollection.Height - borderWidth) / 2;

			if(activeWidget.BorderColor == System.Drawing.Color.Transparent)
			{
				ellipseShape.Pen = null;
			}
			else if(TallComponents.PDF.Forms.BorderStyle.Dashed == activeWidget.BorderStyle)
			{
				ellipseShape.Pen = new TallComponents.PDF.Pens.Pen(activeWidget.BorderColor, borderWidth, new DashPattern(0, new int[]{3}));
			}
			else
			{
				ellipseShape.Pen = new TallComponents.PDF.Pens.Pen(activeWidget.BorderColor, borderWidth);
			}
			ellipseShape.Brush = (activeWidget.BackgroundColor == System.Drawing.Color.Transparent ? null : new TallComponents.PDF.Brushes.SolidBrush(activeWidget.BackgroundColor));

			return shapeCollection;
		}

		/// <summary>
		/// Creates the outer clipping collection for a widget at the given page position, swapping
		/// width and height and moving the origin so that the rotated collection still covers the
		/// widget rectangle.
		/// </summary>
		internal static ShapeCollection createMasterShapes(Widget activeWidget, double left, double bottom)
		{
			ShapeCollection collection = new TallComponents.PDF.Shapes.ShapeCollection();
			collection.Clip = true;

			// Turns the widget orientation into the opposite rotation in the range 0 to 359;
			// orientation 270 gives 90 and 0 gives 0. Only the four multiples of 90 in the switch
			// set size and position.
			int normalizedRotation = (360 - activeWidget.Orientation) % 360;      
			switch(normalizedRotation)
			{
				case 0:
					collection.Width = (activeWidget.Right - activeWidget.Left);
					collection.Height = (activeWidget.Top - activeWidget.Bottom);
					collection.X = left;
					collection.Y = bottom;
					break;
				case 90:
					collection.Width = (activeWidget.Top - activeWidget.Bottom);
					collection.Height = (activeWidget.Right - activeWidget.Left);
					collection.X = left;
					// Y is raised by the collection width, which here is the widget height; bottom
					// 50 with a widget 30 high gives Y 80.
					collection.Y = bottom + collection.Width;
					break;
				case 180:											 
					collection.Width = (activeWidget.Right - activeWidget.Left);
					collection.Height = (activeWidget.Top - activeWidget.Bottom);
					// At 180 the origin moves to the widget's top-right corner, so the turned
					// content covers the same rectangle.
					collection.X = left + collection.Width;
					collection.Y = bottom + collection.Height;
					break;
				case 270:
					collection.Width = (activeWidget.Top - activeWidget.Bottom);
					collection.Height = (activeWidget.Right - activeWidget.Left);
					// X shifts right by the collection height, which here is the widget width.
					collection.X = left + collection.Height;
					collection.Y = bottom;
					break;
			}
			//
			//auto-rotation for field value
			//PdfMergician applies rotation to content, but not to the actual field widgets, so here we 
			//set the field value to be readable using an upward vertical axis.
			//
			collection.Rotation = normalizedRotation;

			return collection;
		}
		#endregion 

		#region private function
		/// <summary>
		/// Draws one line of content as a TextShape inside a border-inset clipping area. It
		/// auto-sizes the font when the widget font size is 0 and aligns the text by the widget's
		/// horizontal alignment and the given vertical alignment.
		/// </summary>
		internal static ShapeCollection addSingleLineTextBoxShapes(Widget activeWidget, double left, double bottom, string content, TallComponents.PDF.Forms.VerticalAlignment verticalAlignment)
		{
			if(null == content || string.Empty == content)
				return null;

			ShapeCollection collection = createMasterShapes(activeWidget, left, bottom);

			ShapeCollection innerCollection = new TallComponents.PDF.Shapes.ShapeCollection();
			collection.Add(innerCollection);

			double borderWidth = activeWidget.BorderWidth;
			// The inset is capped at 1 for a transparent border wider than 1 and doubled for 3D
			// and 3D bevel styles; a 3D border of 2 gives an inset of 4, so a widget 100 wide
			// leaves 92 for text.
			if (activeWidget.BorderColor == System.Drawing.Color.Transparent && borderWidth > 1)
				borderWidth = 1;
			else if(BorderStyle._3D == activeWidget.BorderStyle || BorderStyle._3DBevel == activeWidget.BorderStyle)
				borderWidth = 2 * borderWidth;
			              
			innerCollection.Clip = true;
			innerCollection.X = borderWidth;
			innerCollection.Y = borderWidth;

			innerCollection.Width = collection.Width - 2 * borderWidth;
			innerCollection.Height = collection.Height - 2 * borderWidth;
 
			//
			//text
			//
			TextShape textShape = new TextShape();
			innerCollection.Add(textShape);
              
			textShape.Font = activeWidget.Font;
			textShape.Text = content;
			textShape.TextColor = activeWidget.FontColor;

			textShape.FontSize = activeWidget.FontSize;

			// A gap of one unit from the inner left and right edges, used both when fitting and
			// when aligning the text.
			int offSetSpace = 1;
			//
			//	Calculate the font size for single (autosize) font, and adjust the size to fit the containner
			//
			if(activeWidget.FontSize == 0)
			{
				// Auto-size measures the text at 10 points and divides by the larger of the width
				// and height ratios, so the tighter dimension decides; text 200 wide and 12 high
				// in a 101 by 20 area gives ratios 2 and 0.6, so the size becomes 5.
				textShape.FontSize = 10;

				double ratioX = textShape.Width/(innerCollection.Width-offSetSpace); 
				double ratioY = textShape.Height/(innerCollection.Height);

				if(ratioX > ratioY)
				{
					textShape.FontSize = textShape.FontSize / ratioX;
				}
				else
				{
					textShape.FontSize = textShape.FontSize / ratioY;
				}
			}

			if(HorizontalAlignment.Left == activeWidget.HorizontalAlignment)
			{
				textShape.X = offSetSpace;
			}
			else if(HorizontalAlignment.Center == activeWidget.HorizontalAlignment)
			{
				// Centring ignores the one-unit gap, while left and right alignment keep it.
				textShape.X = (innerCollection.Width - textShape.Width) / 2;
			}
			else if(HorizontalAlignment.Right == activeWidget.HorizontalAlignment)
			{
				textShape.X = innerCollection.Width - textShape.Width - offSetSpace;
			}

			// Y is the bottom of the text here: Top subtracts the text height from the area
			// height, Middle splits the spare height evenly and Bottom sits at 0.
			switch(verticalAlignment)
			{
				case TallComponents.PDF.Forms.VerticalAlignment.Top:
					textShape.Y = innerCollection.Height - textShape.Height;
					break;
				case TallComponents.PDF.Forms.VerticalAlignment.Middle:
					textShape.Y = (innerCollection.Height - textShape.Height) / 2;       
					break;
				case TallComponents.PDF.Forms.VerticalAlignment.Bottom:
					textShape.Y = 0;
					break;
			}

			return collection;
		}

		/// <summary>
		/// Draws wrapped content with a MultilineTextShape whose font size is capped at 12. A
		/// verticalOffset of -1 means the text is placed by verticalAlignment; any other value
		/// moves the text top that far from the top of the inner area.
		/// </summary>
		internal static ShapeCollection addMultiLineTextBoxShapes(Widget activeWidget, double left, double bottom, string content, TallComponents.PDF.Forms.VerticalAlignment verticalAlignment, int verticalOffset)
		{
			if(null == content || string.Empty == content)
				return null;

			ShapeCollection collection = createMasterShapes(activeWidget, left, bottom);

			double borderWidth = activeWidget.BorderWidth;
			if (activeWidget.BorderColor == System.Drawing.Color.Transparent && borderWidth > 1)
				borderWidth = 1;
			else if(BorderStyle._3D == activeWidget.BorderStyle || BorderStyle._3DBevel == activeWidget.BorderStyle)
				borderWidth = 2 * borderWidth;

			int offSetSpace = 1;	//Can't later than one, it will cause problem as some page will not displayed the text
			int extraOffSetSpace = 1;
			// An auto-sized font (size 0) trims 3 more units from the bottom of the text area.
			if(activeWidget.FontSize == 0)
			{
				extraOffSetSpace = extraOffSetSpace + 3;
			}

			ShapeCollection innerCollection = new TallComponents.PDF.Shapes.ShapeCollection();
			collection.Add(innerCollection);

			innerCollection.Clip = true;
			// The horizontal gap is applied on both sides, but the vertical trim applies only at
			// the bottom.
			innerCollection.X = borderWidth + offSetSpace;
			innerCollection.Y = borderWidth ;

			innerCollection.Width = collection.Width - 2 * borderWidth - 2 * offSetSpace;
			innerCollection.Height = collection.Height - 2 * borderWidth - extraOffSetSpace;

			//
			// Text
			//
			MultilineTextShape multilineTextShape = new MultilineTextShape();
			innerCollection.Add(multilineTextShape);

			multilineTextShape.MaxFontSize = 12;
			multilineTextShape.Alignment = activeWidget.HorizontalAlignment;

			multilineTextShape.X = 0;
			multilineTextShape.Width = innerCollection.Width;
			multilineTextShape.Height = innerCollection.Height;

			// Content that ends in a line break gets one more, per the inline note, so the
			// trailing blank line still appears in the output.
			if(content.EndsWith("\n")||content.EndsWith("\r"))
			{
				content = content + "\n"; //PDF Component will truncate the last blank line.. so this is just for output emulation alike
			}

			Fragment fragment = new Fragment(content, activeWidget.Font, activeWidget.FontSize);
			multilineTextShape.Fragments.Add(fragment);
			fragment.PreserveWhiteSpace = true;
			fragment.TextColor = activeWidget.FontColor;

			// Here Y marks the top of the text block: Top uses the full height, Bottom uses the
			// measured height and Middle centres the block; a height of 100 with a measured height
			// of 40 gives Y 70. MeasuredHeight is read after the fragment is added, so this step
			// must stay after the fragment setup.
			if(-1 == verticalOffset)
			{
				switch(verticalAlignment)
				{
					case TallComponents.PDF.Forms.VerticalAlignment.Top:
						multilineTextShape.Y = multilineTextShape.Height;
						break;
					case TallComponents.PDF.Forms.VerticalAlignment.Middle:
						multilineTextShape.Y = multilineTextShape.Height - (multilineTextShape.Height - multilineTextShape.MeasuredHeight) / 2;       
						break;
					case TallComponents.PDF.Forms.VerticalAlignment.Bottom:
						multilineTextShape.Y = multilineTextShape.MeasuredHeight;
						break;
				}
			}
			else
			{
				multilineTextShape.Y = multilineTextShape.Height + verticalOffset;
			}

			return collection;
		}
		
		/// <summary>
		/// Uses the same layout as the multi-line builder but with a RichTextShape, no extra gaps
		/// and no cap for transparent borders, and passes the multiline flag on to the shape.
		/// </summary>
		internal static ShapeCollection addRichTextBoxShapes(Widget activeWidget, double left, double bottom, string content, bool multiline, TallComponents.PDF.Forms.VerticalAlignment verticalAlignment)
		{
			if(null == content || string.Empty == content)
				return null;

			ShapeCollection collection = createMasterShapes(activeWidget, left, bottom);

			int borderWidth = activeWidget.BorderWidth;
			if(BorderStyle._3D == activeWidget.BorderStyle || BorderStyle._3DBevel == activeWidget.BorderStyle)
				borderWidth = 2 * borderWidth;

			int offSetSpace = 0;	//Can't later than one, it will cause problem as some page will not displayed the text
			int extraOffSetSpace = 0;

			ShapeCollection innerCollection = new TallComponents.PDF.Shapes.ShapeCollection();
			collection.Add(innerCollection);

			innerCollection.Clip = true;
			innerCollection.X = borderWidth + offSetSpace;
			innerCollection.Y = borderWidth ;

			innerCollection.Width = collection.Width - 2 * borderWidth - 2 * offSetSpace;
			innerCollection.Height = collection.Height - 2 * borderWidth - extraOffSetSpace;

			//
			// Text
			//
			RichTextShape richTextShape = new RichTextShape();
			innerCollection.Add(richTextShape);

			richTextShape.Alignment = activeWidget.HorizontalAlignment;

			richTextShape.X = 0;
			richTextShape.Width = innerCollection.Width;
			richTextShape.Height = innerCollection.Height;

			richTextShape.DefaultFont = activeWidget.Font;
			richTextShape.DefaultFontSize = activeWidget.FontSize;
			richTextShape.Multiline = multiline;
			richTextShape.Text = content;

			// As in the multi-line builder, Y is the top of the block, and MeasuredHeight depends
			// on the text, font and width set above, so this switch must follow them.
			switch(verticalAlignment)
			{
				case TallComponents.PDF.Forms.VerticalAlignment.Top:
					richTextShape.Y = richTextShape.Height;
					break;
				case TallComponents.PDF.Forms.VerticalAlignment.Middle:
					richTextShape.Y = richTextShape.Height - (richTextShape.Height - richTextShape.MeasuredHeight) / 2;       
					break;
				case TallComponents.PDF.Forms.VerticalAlignment.Bottom:
					richTextShape.Y = richTextShape.MeasuredHeight;
					break;
			}

			return collection;
		}

		/// <summary>
		/// Adds one list entry, docked at the top, to a collection the caller supplies, and returns
		/// the entry height so the caller can track the space used. A selected entry is drawn as
		/// white text on a fixed blue highlight as wide as the collection.
		/// </summary>
		internal static double addTextBoxShapes(ShapeCollection shapes, Widget activeWidget, string displayName, bool selected)
		{
			TextShape textShape = new TextShape();          
			textShape.Font = activeWidget.Font;
			textShape.Text = displayName;         

			if(selected)
			{
				textShape.TextColor = System.Drawing.Color.White;
			}
			else
			{
				textShape.TextColor = activeWidget.FontColor;
			}

			double fontSize = activeWidget.FontSize;
			// A font size of 0 falls back to 12 here instead of being auto-sized.
			if(0 == fontSize)
				fontSize = 12;

			textShape.FontSize = fontSize;
			textShape.Dock = DockStyle.Top;

			if(selected)
			{
				ShapeCollection innerCollection = new TallComponents.PDF.Shapes.ShapeCollection();
				innerCollection.Clip = true;
				innerCollection.X = 0;
				innerCollection.Y = 0;

				innerCollection.Width = shapes.Width;
				// The highlight height is read from the text after its font, text and size are
				// set, so those must be assigned first.
				innerCollection.Height = textShape.Height;
				innerCollection.Dock = DockStyle.Top;

				RectangleShape rectangleShape = new RectangleShape();
				rectangleShape.Brush = new TallComponents.PDF.Brushes.SolidBrush(System.Drawing.Color.FromArgb(49,106,197));
				rectangleShape.X = 0;
				rectangleShape.Y = 0;
				rectangleShape.Width = innerCollection.Width;
				rectangleShape.Height = innerCollection.Height;
				innerCollection.Add(rectangleShape);

				innerCollection.Add(textShape);
              
				shapes.Add(innerCollection);
			}
			else
			{
				shapes.Add(textShape);
			}

			return textShape.Height;
		}
		#endregion
	}
}
