/*
 * Binds a checkbox to a field's Flatten flag: assigning Field loads the box from that field, and
 * ticking the box writes the new state back to it.
 */
using System;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Switches a field between flattened (drawn into the page) and left editable.
	/// </summary>
	public class FlattenControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox cbFlatten;
		private System.Windows.Forms.Label label1;
		private Field field;
		private System.ComponentModel.Container components = null;

		public FlattenControl()
		{
			InitializeComponent();
		}

		public Field Field
		{
			get { return field; }
			set
			{
				// Cleared first so the CheckedChanged raised by the next line is not written back
				// to a field; a null field shows the box checked.
				field = null;
				cbFlatten.Checked = value == null || value.Flatten;
				field = value;
			}
		}

		private void cbFlatten_CheckedChanged(object sender, EventArgs e)
		{
			if (field != null)
			{
				field.Flatten = cbFlatten.Checked;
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
			this.cbFlatten = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cbFlatten
			// 
			this.cbFlatten.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbFlatten.Location = new System.Drawing.Point(0, 0);
			this.cbFlatten.Name = "cbFlatten";
			this.cbFlatten.Size = new System.Drawing.Size(200, 20);
			this.cbFlatten.TabIndex = 0;
			this.cbFlatten.Text = "Flatten field";
			this.cbFlatten.CheckedChanged += new System.EventHandler(this.cbFlatten_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 48);
			this.label1.TabIndex = 1;
			this.label1.Text = "A flattened field is drawn into the page and cannot be edited in the output.";
			// 
			// FlattenControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbFlatten);
			this.Name = "FlattenControl";
			this.Size = new System.Drawing.Size(320, 72);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
