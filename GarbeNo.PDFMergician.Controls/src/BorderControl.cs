/*
 * Edits the border of a form field's first widget. A check box switches the border width between 0
 * and 1, and a color picker sets the border color. Assigning Field loads the widget's current
 * values into both controls. The two change handlers write edits straight back to
 * field.Widgets[0], so a Field with at least one widget must be set before the user edits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GarbeNo.PDFMergician;
using GarbeNo.PDFMergician.Core;
using GarbeNo.Common.Controls;

namespace GarbeNo.PDFMergician.Controls 
{
	public class BorderControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckBox cbBorder;
		private System.Windows.Forms.Label label1;
		private ColorPicker borderColor;
		private System.Windows.Forms.Label label2;
		private GarbeNo.PDFMergician.Core.Field field;

		public BorderControl()
		{
			InitializeComponent();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbBorder = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.borderColor = new GarbeNo.Common.Controls.ColorPicker();
			this.SuspendLayout();
			// 
			// cbBorder
			// 
			this.cbBorder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbBorder.Location = new System.Drawing.Point(72, 8);
			this.cbBorder.Name = "cbBorder";
			this.cbBorder.Size = new System.Drawing.Size(104, 16);
			this.cbBorder.TabIndex = 0;
			this.cbBorder.Text = "Enabled";
			this.cbBorder.CheckedChanged += new System.EventHandler(this.cbBorder_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Border color";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Border";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// borderColor
			// 
			this.borderColor.Color = System.Drawing.Color.Red;
			this.borderColor.Location = new System.Drawing.Point(72, 32);
			this.borderColor.Name = "borderColor";
			this.borderColor.Size = new System.Drawing.Size(16, 16);
			this.borderColor.TabIndex = 1;
			this.borderColor.ColorChanged += new System.EventHandler(this.borderColor_ColorChanged);
			// 
			// BorderControl
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.borderColor);
			this.Controls.Add(this.cbBorder);
			this.Controls.Add(this.label1);
			this.Name = "BorderControl";
			this.Size = new System.Drawing.Size(472, 56);
			this.ResumeLayout(false);

		}
		#endregion

		public GarbeNo.PDFMergician.Core.Field Field
		{
			get 
			{
				return field;
			}
			set 
			{
				field = value;
				// A null field, or one without widgets, is stored, but the controls keep showing
				// whatever they showed before.
				if (field != null && field.HasWidgets) 
				{
					Widget widget = field.Widgets[0];
					// Checking the box here fires cbBorder_CheckedChanged, which keeps a width the
					// box already shows.
					cbBorder.Checked = widget.BorderWidth > 0;
					borderColor.Color = widget.BorderColor;
				}
			}
		}

		private void cbBorder_CheckedChanged(object sender, System.EventArgs e)
		{
			Widget widget = field.Widgets[0];
			// Writes only when the check state and the width disagree. A loaded width of 3 stays 3
			// when Field checks the box. Unchecking sets 0, and checking again sets 1, not 3.
			if (cbBorder.Checked != widget.BorderWidth > 0)
			{
				widget.BorderWidth = cbBorder.Checked ? 1 : 0;
			}
		}

		private void borderColor_ColorChanged(object sender, System.EventArgs e)
		{
			Widget widget = field.Widgets[0];
			// Each color change is written immediately; there is no separate apply step.
			widget.BorderColor = borderColor.Color;
		}
	}
}
