/*
 * Editor panel for a PDF text box merge node. Assigning MergeNode hands the node to the binding,
 * flatten and field-settings child controls, shows or hides the binding and field-settings
 * sections, and loads the multiline checkbox from the node's MultiLine expression. Toggling the
 * checkbox writes "true" or "false" back as that expression's text. MergeNode must be set before
 * the checkbox changes, because the handler reads textBoxNode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Controls;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for TextBoxWorkingArea.
	/// </summary>
	[NodeTypeDescriptor(typeof(GarbeNo.PDFMergician.Core.TextBox))]
	public class TextBoxWorkingArea : WorkingArea
	{
		private System.Windows.Forms.Panel mainPanel;
		private GarbeNo.PDFMergician.Controls.TextBoxField.TextBoxSettingsControl textBoxSettingsControl;
	    private HeaderPanel AdvancedPanel;
	    private FlattenControl flattenControl1;
		private HeaderPanel bindingPanel;
		private GarbeNo.PDFMergician.Controls.FieldSettingsControl fieldSettings;
		private GarbeNo.PDFMergician.Controls.HeaderPanel fieldSettingsPanel;
		private GarbeNo.PDFMergician.Core.TextBox textBoxNode;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbMultiline;
		private System.Windows.Forms.CheckBox cbMultiLine;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextBoxWorkingArea()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets teh merge node the working area should work on.
		/// </summary>
		public override MergeNode MergeNode
		{
			get
			{
				return textBoxNode;
			}

			set
			{
				// A node that is not a Core TextBox gives null here, and the reads of
				// IsFieldArrayField and HasWidgets below then throw.
				textBoxNode = value as GarbeNo.PDFMergician.Core.TextBox;
				textBoxSettingsControl.Field = textBoxNode;
                flattenControl1.Field = textBoxNode;
				// Field-array fields get no binding section, and the field settings section
				// appears only when the field has widgets.
				bindingPanel.Visible = !textBoxNode.IsFieldArrayField;
				fieldSettingsPanel.Visible = textBoxNode.HasWidgets;
				fieldSettings.Field = textBoxNode;
				// Setting Checked raises CheckedChanged, which writes back only a value that differs
				// from the expression's. The cast assumes MultiLine evaluates to a boolean.
				cbMultiLine.Checked = (bool)textBoxNode.MultiLine.Evaluate();
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof( TextBoxWorkingArea ) );
			this.mainPanel = new System.Windows.Forms.Panel();
			this.AdvancedPanel = new GarbeNo.PDFMergician.Controls.HeaderPanel();
            this.flattenControl1 = new FlattenControl();
			this.fieldSettingsPanel = new GarbeNo.PDFMergician.Controls.HeaderPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbMultiline = new System.Windows.Forms.Label();
			this.cbMultiLine = new System.Windows.Forms.CheckBox();
			this.fieldSettings = new GarbeNo.PDFMergician.Controls.FieldSettingsControl();
			this.bindingPanel = new GarbeNo.PDFMergician.Controls.HeaderPanel();
			this.textBoxSettingsControl = new GarbeNo.PDFMergician.Controls.TextBoxField.TextBoxSettingsControl();
			this.mainPanel.SuspendLayout();
			this.AdvancedPanel.SuspendLayout();
			this.fieldSettingsPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.bindingPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																										this.AdvancedPanel,
																										this.fieldSettingsPanel,
                                                                                this.bindingPanel});
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Padding = new System.Windows.Forms.Padding(5);
			this.mainPanel.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.TabIndex = 0;
			// 
			// AdvancedPanel
			// 
			this.AdvancedPanel.BackColor = System.Drawing.SystemColors.Control;
            this.AdvancedPanel.Controls.Add(this.flattenControl1);
			this.AdvancedPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.AdvancedPanel.Location = new System.Drawing.Point(5, 417);
			this.AdvancedPanel.Name = "AdvancedPanel";
			this.AdvancedPanel.Size = new System.Drawing.Size(334, 128);
			this.AdvancedPanel.TabIndex = 1;
			this.AdvancedPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.AdvancedPanel.Title = "Advanced";
			this.AdvancedPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            // 
            // flattenControl1
            // 
            this.flattenControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.flattenControl1.Field = null;
            this.flattenControl1.Location = new System.Drawing.Point(8, 24);
            this.flattenControl1.Name = "flattenControl1";
            this.flattenControl1.Size = new System.Drawing.Size(320, 104);
            this.flattenControl1.TabIndex = 0;
			// 
			// fieldSettingsPanel
			// 
			this.fieldSettingsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.fieldSettingsPanel.Controls.Add(this.fieldSettings);
            this.fieldSettingsPanel.Controls.Add(this.panel1);
			this.fieldSettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.fieldSettingsPanel.Location = new System.Drawing.Point(5, 192);
			this.fieldSettingsPanel.Name = "fieldSettingsPanel";
			this.fieldSettingsPanel.Size = new System.Drawing.Size(334, 225);
			this.fieldSettingsPanel.TabIndex = 3;
			this.fieldSettingsPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.fieldSettingsPanel.Title = "Field settings";
			this.fieldSettingsPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lbMultiline);
            this.panel1.Controls.Add(this.cbMultiLine);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(334, 24);
            this.panel1.TabIndex = 5;
            // 
            // lbMultiline
            // 
            this.lbMultiline.AutoSize = true;
            this.lbMultiline.Location = new System.Drawing.Point(8, 0);
            this.lbMultiline.Name = "lbMultiline";
            this.lbMultiline.Size = new System.Drawing.Size(45, 13);
            this.lbMultiline.TabIndex = 6;
            this.lbMultiline.Text = "Multiline";
            // 
            // cbMultiLine
            // 
            this.cbMultiLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbMultiLine.Location = new System.Drawing.Point(72, 0);
            this.cbMultiLine.Name = "cbMultiLine";
            this.cbMultiLine.Size = new System.Drawing.Size(48, 16);
            this.cbMultiLine.TabIndex = 5;
            this.cbMultiLine.CheckedChanged += new System.EventHandler(this.cbMultiLine_CheckedChanged);
            // 
            // fieldSettings
            // 
            this.fieldSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.fieldSettings.Field = null;
            this.fieldSettings.Location = new System.Drawing.Point(0, 49);
            this.fieldSettings.Name = "fieldSettings";
			this.fieldSettings.Size = new System.Drawing.Size(334, 176);
			this.fieldSettings.TabIndex = 3;
			// 
			// bindingPanel
			// 
			this.bindingPanel.BackColor = System.Drawing.SystemColors.Control;

			this.bindingPanel.Controls.Add(this.textBoxSettingsControl);
			this.bindingPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.bindingPanel.Location = new System.Drawing.Point(5, 5);
			this.bindingPanel.Name = "bindingPanel";
			this.bindingPanel.Size = new System.Drawing.Size(334, 187);
			this.bindingPanel.TabIndex = 0;
			this.bindingPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.bindingPanel.Title = "Field binding";
			this.bindingPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// textBoxSettingsControl
			// 
			this.textBoxSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxSettingsControl.Field = null;
			this.textBoxSettingsControl.Location = new System.Drawing.Point(0, 25);
			this.textBoxSettingsControl.Name = "textBoxSettingsControl";
			this.textBoxSettingsControl.Size = new System.Drawing.Size(334, 162);
			this.textBoxSettingsControl.TabIndex = 1;
			// 
			// TextBoxWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Textbox field";
            this.Icon = ((System.Drawing.Image)(resources.GetObject( "$this.Icon" ) ) );
			this.Name = "TextBoxWorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.ResumeLayout(false);
			this.AdvancedPanel.ResumeLayout(false);
			this.fieldSettingsPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.bindingPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cbMultiLine_CheckedChanged(object sender, System.EventArgs e)
		{
			string multiLineText = cbMultiLine.Checked ? "true" : "false";
			// Comparing with the evaluated value rather than the text leaves an expression
			// untouched when it already evaluates to the checked state, even if its text is not
			// exactly "true" or "false".
			if (cbMultiLine.Checked != (bool)textBoxNode.MultiLine.Evaluate())
			{
				textBoxNode.MultiLine.Text = multiLineText;
			}
		}
	}
}
