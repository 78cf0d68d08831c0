/*
 * A child-less merge node that, when its selection expression evaluates true, writes its own name
 * as the value of the form field linked to its nearest Field ancestor. Errors are logged rather
 * than thrown.
 */
using System;
using TallComponents.PDF.Forms;

namespace GarbeNo.PDFMergician.Core
{
	public class Option : MergeNode
	{
		public Option() {
			selectedExpression = new Expressions.BooleanExpression( this);
		}

		/// <summary>
		/// An exception from the Name setter is swallowed, leaving the default name.
		/// </summary>
		public Option( string name) : this() {
			try {
				Name = name;
			} catch {}
		}

		public override bool IsChildTypeAllowed(Type mergeObjectType)
		{
			return false;
		}

		public override void Merge() {
			try {
				bool selected = (bool) selectedExpression.Evaluate();
				if( selected) {
					TallComponents.PDF.Forms.Field f = TargetField;

					if( f == null) {
						Log( Severity.Error, "Failed to link option '" + Name + "' to a PDF field option.");
						return;
					}

					f.Value = Name;
				}
			} catch( Exception e) {
				Log( e);
			}
		}

		public override void Preview(MergeNode mergeNode)
		{
			// Evaluates only when this node is the one previewed; otherwise the preview passes to
			// the children.
			if(Equals(mergeNode)) {
				selectedExpression.Evaluate();
			}else
				Children.Preview(mergeNode);
		}

		/// <summary>
		/// Null when there is no Field ancestor or no linked form field, which Merge logs as an
		/// error.
		/// </summary>
		private TallComponents.PDF.Forms.Field TargetField {
			get {
				Field field = GetParent(typeof(Field)) as Field;
				if (field != null)
				{
					return field.getTargetField( field.Name);
				}
				return null;
			}
		}

		Expressions.BooleanExpression selectedExpression;
		public Expressions.BooleanExpression SelectedExpression {
			get { return selectedExpression; }
			set {
				selectedExpression = value;
				if( selectedExpression != null) {
					selectedExpression.ExpressionResolver = this;
				}
			}
		}
	}
}
