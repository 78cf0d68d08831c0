/*
 * Edits an options field's option expression and its OptionMustExist flag. Assigning OptionsField
 * loads both editors, and after that the checkbox writes its state straight back to that field.
 */
using System;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits the expression that names the option to select, and whether that option must exist.
	/// </summary>
	public class OptionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private GarbeNo.PDFMergician.Controls.ExpressionControl optionExpression;
		private System.Windows.Forms.CheckBox cbMustExist;
		private OptionsField optionsField;
		private System.ComponentModel.Container components = null;

		public OptionControl()
		{
			InitializeComponent();
		}

		public OptionsField OptionsField
		{
			get { return optionsField; }
			set
			{
				// Cleared while the editors are loaded so the CheckedChanged raised by setting
				// Checked is not written back; with null the expression is emptied and the box
				// unticked.
				optionsField = null;
				optionExpression.Expression = value != null ? value.OptionExpression : null;
				cbMustExist.Checked = value != null && value.OptionMustExist;
				optionsField = value;
			}
		}

		private void cbMustExist_CheckedChanged(object sender, EventArgs e)
		{
			if (optionsField != null)
			{
				optionsField.OptionMustExist = cbMustExist.Checked;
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
			this.optionExpression = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.cbMustExist = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.label1.Location = new System.Drawing.Point(8, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(298, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Expression that gives the name of the option to select";
			// 
			// optionExpression
			// 
			this.optionExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.optionExpression.Expression = null;
			this.optionExpression.Location = new System.Drawing.Point(8, 24);
			this.optionExpression.Name = "optionExpression";
			this.optionExpression.Size = new System.Drawing.Size(298, 22);
			this.optionExpression.TabIndex = 1;
			// 
			// cbMustExist
			// 
			this.cbMustExist.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMustExist.Location = new System.Drawing.Point(8, 52);
			this.cbMustExist.Name = "cbMustExist";
			this.cbMustExist.Size = new System.Drawing.Size(298, 20);
			this.cbMustExist.TabIndex = 2;
			this.cbMustExist.Text = "A value that is not an option is an error";
			this.cbMustExist.CheckedChanged += new System.EventHandler(this.cbMustExist_CheckedChanged);
			// 
			// OptionControl
			// 
			this.Controls.Add(this.cbMustExist);
			this.Controls.Add(this.optionExpression);
			this.Controls.Add(this.label1);
			this.Name = "OptionControl";
			this.Size = new System.Drawing.Size(314, 80);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
