/*
 * Edit control that shows a field's expression in an expression editor under a label. label1 and
 * expression are protected so subclasses can relabel and reshape them, as the push button variant
 * does.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls.TextBoxField
{
	/// <summary>
	/// Binds a field to the expression that gives its value.
	/// </summary>
	public class TextBoxSettingsControl : System.Windows.Forms.UserControl
	{
		protected System.Windows.Forms.Label label1;
		protected GarbeNo.PDFMergician.Controls.ExpressionControl expression;
		private Field field;
		private System.ComponentModel.Container components = null;

		public TextBoxSettingsControl()
		{
			InitializeComponent();
		}

		public Field Field
		{
			get { return field; }
			set
			{
				field = value;
				// Setting null clears the editor instead of throwing.
				expression.Expression = field != null ? field.Expression : null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.expression = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.label1.Location = new System.Drawing.Point(8, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(318, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Specify an expression for the value of this field";
			// 
			// expression
			// 
			this.expression.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.expression.Expression = null;
			this.expression.Location = new System.Drawing.Point(8, 24);
			this.expression.Multiline = true;
			this.expression.Name = "expression";
			this.expression.Size = new System.Drawing.Size(318, 130);
			this.expression.TabIndex = 1;
			// 
			// TextBoxSettingsControl
			// 
			this.Controls.Add(this.expression);
			this.Controls.Add(this.label1);
			this.Name = "TextBoxSettingsControl";
			this.Size = new System.Drawing.Size(334, 162);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
