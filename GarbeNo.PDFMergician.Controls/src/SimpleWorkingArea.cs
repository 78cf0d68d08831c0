/*
 * Edit panel that passes the selected node, when it is a Field, to a single data field control
 * placed inside a titled header panel.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// The simple view of a field: binds it to one field of its data source.
	/// </summary>
	public class SimpleWorkingArea : WorkingArea
	{
		private HeaderPanel dataPanel;
		private GarbeNo.PDFMergician.Controls.Simple.DataFieldControl dataFieldControl;
		private Field fieldNode;
		private System.ComponentModel.Container components = null;

		public SimpleWorkingArea()
		{
			InitializeComponent();
		}

		public override MergeNode MergeNode
		{
			get { return fieldNode; }
			set
			{
				// Any node that is not a Field becomes null, which also clears the inner control
				// and makes the getter return null.
				fieldNode = value as Field;
				dataFieldControl.Field = fieldNode;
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
			this.dataPanel = new GarbeNo.PDFMergician.Controls.HeaderPanel();
			this.dataFieldControl = new GarbeNo.PDFMergician.Controls.Simple.DataFieldControl();
			this.dataPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataPanel
			// 
			this.dataPanel.Controls.Add(this.dataFieldControl);
			this.dataPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.dataPanel.Location = new System.Drawing.Point(5, 5);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(334, 89);
			this.dataPanel.TabIndex = 0;
			this.dataPanel.Title = "Field binding";
			this.dataPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// dataFieldControl
			// 
			this.dataFieldControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataFieldControl.Location = new System.Drawing.Point(0, 25);
			this.dataFieldControl.Name = "dataFieldControl";
			this.dataFieldControl.Size = new System.Drawing.Size(334, 64);
			this.dataFieldControl.TabIndex = 0;
			// 
			// SimpleWorkingArea
			// 
			this.Controls.Add(this.dataPanel);
			this.DockPadding.All = 5;
			this.Name = "SimpleWorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
			this.dataPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
