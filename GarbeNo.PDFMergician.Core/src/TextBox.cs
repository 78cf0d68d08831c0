/*
 * A form field node that fills a PDF text field with an evaluated text expression. If the source
 * document has a matching field, the value is written to it and flattening is applied. Otherwise
 * each designer widget is drawn either as flattened static shapes or as a new text field shape,
 * with MultiLine choosing single- or multi-line layout. For a field-array field, the value comes
 * from FieldArrayValue instead of the expression.
 */
using System;
using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;
using TallComponents.PDF.Shapes.Fields;

using GarbeNo.Common.Util;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	[KitFieldType(typeof(TextField))]
	public class TextBox : Field
	{
		ComplexTextExpression  text;
		BooleanExpression multiLine;

		public TextBox()
		{
			Text = new ComplexTextExpression();
			MultiLine = new BooleanExpression();
		}

		public TextBox(string name) : this()
		{
			Name = name;
		}

		public override bool IsBound()
		{
			// The field counts as bound only when the expression text holds non-whitespace
			// characters; a null Text means unbound.
			return Text != null &&  Text.Text.Trim().Length > 0;
		}

		public override Expression Expression
		{
			get
			{
				return Text;
			}
		}

		protected override Widget CreateWidget()
		{
			return new TextBoxWidget();
		}

		protected override void MergeField()
		{
			// A null expression is warned about and skipped rather than merged as empty.
			if (text == null)
			{
				Log(Severity.Warning, "No merge value specified for textbox field.");
				return;
			}

			try
			{
				TallComponents.PDF.Forms.Field textField = getTargetField(Name);
				// A non-string result becomes null through the as cast.
				string value = EvaluatedText;
				if (textField != null)
				{
					textField.Value = value;
					ApplyFlatten(textField);
				}
				else if (HasWidgets)
				{
					bool flatten = Flatten;
					// MultiLine is evaluated only when placing widgets; the cast throws on null,
					// and the catch logs it.
					bool ml = (bool)MultiLine.Evaluate();
					foreach (Widget w in Widgets)
					{
						TextBoxWidget widget = (TextBoxWidget)w;
						if (flatten)
						{
							FlattenWidget(widget, value, ml);
						}
						else
						{
							PlaceWidget(widget, value, ml);
						}
					}
				}
				else
				{
					Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");
				}
			}
			catch (Exception ex)
			{
				Log(ex);
			}
		}
		
		private string EvaluatedText
		{
			get
			{
				object evalObject = IsFieldArrayField ? FieldArrayValue : text.Evaluate();

				return evalObject as string;
			}
		}

		private void PlaceWidget(TextBoxWidget widget, string text, bool multiline)
		{
			// The new field shape takes the widget's size and keeps the value as an editable field
			// rather than drawn text.
			TextFieldShape textFieldShape = new TextFieldShape(widget.Width, widget.Height);
			InitializeShape(textFieldShape, widget);
			textFieldShape.Value = text;
			textFieldShape.Multiline = multiline;
			AddTargetPageShape(textFieldShape);
		}

		
		private void FlattenWidget(TextBoxWidget widget, string text, bool multiline)
		{
			// the position of this widget is the final merge position

			float x = widget.Left;
			// Borders are added before the text shapes, at the same origin.
			float y = widget.Bottom;
			
			AddTargetPageShape(CreateShapes.addBorderShapes(widget, x, y));
			
			if (multiline)
			{
				AddTargetPageShape(CreateShapes.addMultiLineTextBoxShapes(widget, x, y, text, widget.VerticalAlignment, -1));
			}
			else
			{
				AddTargetPageShape(CreateShapes.addSingleLineTextBoxShapes(widget, x, y, text, widget.VerticalAlignment));
			}
		}

		public override void Preview(MergeNode mergeNode)
		{
			if (Equals(mergeNode))
			{
				// Preview evaluates only the text, not MultiLine.
				text.Evaluate();
			}
			else
			{
				Children.Preview(mergeNode);
			}
		}

		public ComplexTextExpression Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				if (text != null)
				{
					text.ExpressionResolver = this;
				}
			}
		}

		public BooleanExpression MultiLine
		{
			get
			{
				return multiLine;
			}
			set
			{
				multiLine = value;

				if (multiLine != null)
				{
					multiLine.ExpressionResolver = this;
				}
			}
		}
	}
}
