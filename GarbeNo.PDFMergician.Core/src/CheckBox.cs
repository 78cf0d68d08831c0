/*
 * Binds a checkbox template field to a boolean expression and writes the evaluated result into the
 * merged PDF. MergeField computes the check state once, from the enclosing field array's value
 * when inside one and otherwise from the expression. It then sets the on or off value of the
 * matching target form field. When no target field exists, it draws each widget instead, either as
 * a new checkbox field shape or as flattened border and cross lines. Assigning BooleanExpression
 * registers this node as the expression's resolver, and the constructor does this so resolution
 * works from construction on.
 */
using System;
using TallComponents.PDF.Shapes.Fields;
using TallComponents.PDF.Forms;
using GarbeNo.PDFMergician.Expressions;
using System.Drawing;

namespace GarbeNo.PDFMergician.Core
{
	[KitFieldType(typeof(CheckBoxField))]
	public class CheckBox : Field
	{
        private BooleanExpression booleanExpression;

		/// <summary>
		/// Create an instance of the CheckBox object.
		/// </summary>
		public CheckBox()
		{
            // ensure bool expression is always initialized
            BooleanExpression = new BooleanExpression(this);
        }


		/// <summary>
		/// Creates an instance of the CheckBox object.
		/// </summary>
		/// <param name="name"></param>
		public CheckBox(string name):this()
		{
			// Chains to the parameterless constructor, so the expression and its resolver are set
			// up before the name is assigned.
			Name = name;
		}

        public override bool IsBound()
        {
            // Bound means the expression has non-whitespace text; text of only spaces trims to
            // length 0 and counts as unbound.
            return booleanExpression != null && booleanExpression.Text.Trim().Length > 0;
        }

        /// <summary>
        /// <see cref="Field.Expression"/>
        /// </summary>
        public override Expressions.Expression Expression
        {
            get
            {
                // Exposes the boolean expression as the field's main expression, which the base
                // WidgetValue evaluates when the field has widgets.
                return BooleanExpression;
            }
        }


        protected override Widget CreateWidget()
        {
            // AddWidget uses this factory, so every widget added through it is a CheckBoxWidget,
            // matching the cast in MergeField's foreach.
            return new CheckBoxWidget();
        }

        protected override void MergeField()
        {
            try
            {
                // Looked up through the enclosing Page; the result is null when there is no page,
                // no field of that name, or a field of another type.
                CheckBoxField field = getTargetField(Name) as CheckBoxField;
                // Evaluated before branching, so every path uses the same state; an evaluation or
                // conversion failure lands in the catch below.
                bool check = EvaluatedCheck;
                if (field != null)
                {
                    // A PDF checkbox stores its on or off export name rather than a bool, so the
                    // state is mapped through the target field's names.
                    field.Value = getCheckValue(check, field);
                    ApplyFlatten(field);
                }
                else
                {
                    // Without a target field, the widgets give the only placement information;
                    // without widgets, nothing can be written.
                    if (HasWidgets)
                    {
                        // Read once because the Flatten getter consults the output document on
                        // each access.
                        bool flatten = Flatten;
                        foreach (CheckBoxWidget widget in Widgets)
                        {
                            if (flatten)
                            {
                                FlattenWidget(widget, check);
                            }
                            else
                            {
                                PlaceWidget(widget, check);
                            }
                        }
                    }
                    else
                    {
                        Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");
                    }
                }
            }
            catch (Exception error)
            {
                // Errors are logged rather than rethrown, so one failing field does not stop the
                // rest of the merge.
                Log(error);
            }
        }

        private bool EvaluatedCheck
        {
            get
            {
                // Convert.ToBoolean maps strings "True"/"False" case-insensitively, a nonzero
                // number to true and null to false; any other string throws FormatException.
                object expressionValue = IsFieldArrayField ? FieldArrayValue : booleanExpression.Evaluate();
                return Convert.ToBoolean(expressionValue);
            }
        }

        private void PlaceWidget(CheckBoxWidget widget, bool check)
        {
            // The shape is sized from the widget; InitializeShape then sets its name, position and
            // styling, and marks it read-only only when Flatten is true.
            CheckBoxFieldShape shape = new CheckBoxFieldShape(widget.Width, widget.Height);
            InitializeShape(shape, widget);
            shape.Value = check;
            AddTargetPageShape(shape);
        }

        private void FlattenWidget(CheckBoxWidget widget, bool check)
        {
            // The border is drawn whether or not the box is checked; only the cross depends on the
            // state.
            AddTargetPageShape(CreateShapes.addBorderShapes(widget, widget.Left, widget.Bottom));
            // add graphics for check mark
            if (check)
            {
                // Inset for the cross lines; with a transparent border the border width is added,
                // e.g. BorderWidth 2 gives offset 3, otherwise offset stays 1.
                double offset = 1;
                if (Color.Transparent == widget.BorderColor)
                {
                    offset += widget.BorderWidth; 
                }
                TallComponents.PDF.Shapes.ShapeCollection shapes = CreateShapes.createMasterShapes(widget, widget.Left, widget.Bottom);
                // The two diagonals form a cross: for a 20 by 20 collection with offset 1, one
                // runs from (1,1) to (19,19) and the other from (1,19) to (19,1).
                TallComponents.PDF.Shapes.LineShape lineShape =
                    new TallComponents.PDF.Shapes.LineShape(offset, offset,
                        shapes.Width - offset, shapes.Height - offset,
                        new TallComponents.PDF.Pens.Pen(widget.FontColor));
                shapes.Add(lineShape);
                lineShape =
                    new TallComponents.PDF.Shapes.LineShape(offset, shapes.Height - offset,
                        shapes.Width - offset, offset,
                        new TallComponents.PDF.Pens.Pen(widget.FontColor));
                shapes.Add(lineShape);
                AddTargetPageShape(shapes);
            }
        }

        /// <summary>
        /// <see cref="MergeNode.Preview(MergeNode)"/>
        /// </summary>
        /// <param name="mergeNode"></param>
        public override void Preview(MergeNode mergeNode)
        {
            // Only the node being previewed evaluates its own expression; otherwise the request is
            // passed down to the children.
            if (Equals(mergeNode))
            {
                booleanExpression.Evaluate();
            }
            else
            {
                Children.Preview(mergeNode);
            }
        }

        private string getCheckValue(bool check, CheckBoxField targetField)
        {
            return check ? targetField.OnValue : targetField.OffValue;
        }

        /// <summary>
        /// Accesses the boolean expression used to check or uncheck the field.
        /// </summary>
        public BooleanExpression BooleanExpression
        {
            get
            {
                return booleanExpression;
            }
            set
            {
                booleanExpression = value;
                if (booleanExpression != null)
                {
                    // Makes queries inside the expression resolve against this field through
                    // ResolveQuery; a null assignment skips this.
                    booleanExpression.ExpressionResolver = this;
                }
            }
        }
    }
}
