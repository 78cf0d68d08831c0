/*
 * Editing panel bound to a Field. Setting MergeNode passes the field to the flatten control and
 * its Expression to the expression control, and hides the "Checked when" panel when the field has
 * no expression. It is registered as the working area for the CheckBox and ListBox node types.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Editing panel for check boxes (the check expression and flattening) and list boxes
	/// (flattening only).
	/// </summary>
	[NodeTypeDescriptor(typeof(GarbeNo.PDFMergician.Core.CheckBox))]
	[NodeTypeDescriptor(typeof(GarbeNo.PDFMergician.Core.ListBox))]
	public class CheckBoxWorkingArea : WorkingArea
	{
		private System.Windows.Forms.Panel mainPanel;
		private HeaderPanel bindingPanel;
		private ExpressionControl expressionControl;
		private HeaderPanel AdvancedPanel;
		private FlattenControl flattenControl1;
		private Field fieldNode;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CheckBoxWorkingArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region MergeNode implementation
		public override MergeNode MergeNode
		{
			get { return fieldNode; }
			set
			{
				fieldNode = value as Field;
				flattenControl1.Field = fieldNode;
				// A list box has no value expression, so only its flatten switch shows.
				expressionControl.Expression = fieldNode.Expression;
				// Both panels dock to the top, so hiding bindingPanel moves the Advanced panel up
				// to the top edge.
				bindingPanel.Visible = fieldNode.Expression != null;
			}
		}
		#endregion // MergeNode implementation

		#region Disposing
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
		#endregion // Disposing

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainPanel = new System.Windows.Forms.Panel();
			this.AdvancedPanel = new HeaderPanel();
			this.flattenControl1 = new GarbeNo.PDFMergician.Controls.FlattenControl();
			this.bindingPanel = new HeaderPanel();
			this.expressionControl = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.mainPanel.SuspendLayout();
			this.AdvancedPanel.SuspendLayout();
			this.bindingPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.Add(this.AdvancedPanel);
			this.mainPanel.Controls.Add(this.bindingPanel);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.DockPadding.All = 5;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(324, 504);
			this.mainPanel.TabIndex = 0;
			// 
			// AdvancedPanel
			// 
			this.AdvancedPanel.BackColor = System.Drawing.SystemColors.Control;
			this.AdvancedPanel.Controls.Add(this.flattenControl1);
			this.AdvancedPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.AdvancedPanel.Location = new System.Drawing.Point(5, 69);
			this.AdvancedPanel.Name = "AdvancedPanel";
			this.AdvancedPanel.Size = new System.Drawing.Size(314, 88);
			this.AdvancedPanel.TabIndex = 1;
			this.AdvancedPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.AdvancedPanel.Title = "Advanced";
			this.AdvancedPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// flattenControl1
			// 
			this.flattenControl1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.flattenControl1.Field = ((GarbeNo.PDFMergician.Core.Field)(null));
			this.flattenControl1.Location = new System.Drawing.Point(8, 24);
			this.flattenControl1.Name = "flattenControl1";
			this.flattenControl1.Size = new System.Drawing.Size(300, 64);
			this.flattenControl1.TabIndex = 0;
			// 
			// bindingPanel
			// 
			this.bindingPanel.BackColor = System.Drawing.SystemColors.Control;
			this.bindingPanel.Controls.Add(this.expressionControl);
			this.bindingPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.bindingPanel.Location = new System.Drawing.Point(5, 5);
			this.bindingPanel.Name = "bindingPanel";
			this.bindingPanel.Size = new System.Drawing.Size(314, 64);
			this.bindingPanel.TabIndex = 0;
			this.bindingPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.bindingPanel.Title = "Checked when";
			this.bindingPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// expressionControl
			// 
			this.expressionControl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.expressionControl.Expression = null;
			this.expressionControl.Location = new System.Drawing.Point(8, 32);
			this.expressionControl.Name = "expressionControl";
			this.expressionControl.Size = new System.Drawing.Size(298, 22);
			this.expressionControl.TabIndex = 0;
			// 
			// CheckBoxWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Checkbox field";
			this.Name = "CheckBoxWorkingArea";
			this.Size = new System.Drawing.Size(324, 504);
			this.mainPanel.ResumeLayout(false);
			this.AdvancedPanel.ResumeLayout(false);
			this.bindingPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
