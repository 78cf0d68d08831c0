/*
 * A caption label above an ExpressionControl for a boolean condition. Both properties are
 * write-only and pass their values straight to these child controls. InitializeComponent sets the
 * default caption and the layout.
 */
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Expressions; 

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for BooleanControl.
	/// </summary>
	public class BooleanControl : System.Windows.Forms.UserControl
	{
		private GarbeNo.PDFMergician.Controls.ExpressionControl condition;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BooleanControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Write-only. It replaces the default caption text that InitializeComponent puts on
		/// label1.
		/// </summary>
		public string Caption
		{
			set 
			{
				label1.Text = value;
			}
		}

		/// <summary>
		/// Write-only. The value goes to the inner ExpressionControl, which shows it in its editor
		/// and serves any later reads through its own Expression property.
		/// </summary>
		public GarbeNo.PDFMergician.Expressions.BooleanExpression Expression
		{
			set 
			{
				condition.Expression = value;
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.condition = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// condition
			// 
			this.condition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.condition.Expression = null;
			this.condition.Location = new System.Drawing.Point(8, 24);
			this.condition.Name = "condition";
			this.condition.Size = new System.Drawing.Size(320, 22);
			this.condition.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Select if the following condition is true";
			// 
			// BooleanControl
			// 
			this.Controls.Add(this.condition);
			this.Controls.Add(this.label1);
			this.Name = "BooleanControl";
			this.Size = new System.Drawing.Size(336, 56);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
