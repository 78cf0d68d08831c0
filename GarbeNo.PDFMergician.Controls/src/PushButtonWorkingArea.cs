/*
 * Editing panel for a push-button node, with field settings, field binding, flattening and an
 * option to use the button as an image placeholder driven by an expression. Setting MergeNode
 * wires the sub-controls to the node and hides the settings and binding panels when the node has
 * no widgets. It also ticks the checkbox when the node already has an ImageExpression. Initialize
 * then enables either the expression editor or the flatten and push-button settings controls,
 * never both, and keeps the node's ImageExpression in step with the checkbox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Controls.TextBoxField;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	[NodeTypeDescriptor(typeof(PushButton))]
	public class PushButtonWorkingArea : WorkingArea
	{
		private GarbeNo.PDFMergician.Core.PushButton pushButtonNode;

		private System.Windows.Forms.Panel mainPanel;
		private HeaderPanel AdvancedPanel;
		private FlattenControl flattenControl1;
		private System.Windows.Forms.CheckBox checkBox1;
		private ExpressionControl expressionControl1;
		private System.Windows.Forms.Label label1;
		private HeaderPanel settingsPanel;
		private FieldSettingsControl fieldSettingsControl1;
		private HeaderPanel fieldBindingPanel;
		private PushButtonSettingsControl pushButtonSettingsControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructor & Destructor
		public PushButtonWorkingArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion // Constructor & Destructor

		#region MergeNode implementation
		public override MergeNode MergeNode
		{
			get { return pushButtonNode; }
			set
			{
				pushButtonNode = value as PushButton;

				this.flattenControl1.Field = pushButtonNode;
				// The settings controls receive the node only when it has widgets; otherwise they
				// keep their previous Field and their panels are hidden at the next step.
				bool hasWidget = pushButtonNode.HasWidgets;
				if (hasWidget)
				{
					this.pushButtonSettingsControl1.Field = this.pushButtonNode;
					this.fieldSettingsControl1.Field = this.pushButtonNode;
				}

				this.fieldBindingPanel.Visible = this.settingsPanel.Visible = hasWidget;
				
				// initialize image placeholder state
				if (pushButtonNode.ImageExpression != null)
				{
					// Changing Checked raises CheckedChanged, which runs Initialize; when the
					// value does not change no event fires, so Initialize is also called below and
					// may run twice.
					this.checkBox1.Checked = true;
				}
				else
				{
					this.checkBox1.Checked = false;
				}
				Initialize();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PushButtonWorkingArea));
			this.mainPanel = new System.Windows.Forms.Panel();
			this.fieldBindingPanel = new HeaderPanel();
			this.pushButtonSettingsControl1 = new GarbeNo.PDFMergician.Controls.TextBoxField.PushButtonSettingsControl();
			this.AdvancedPanel = new HeaderPanel();
			this.flattenControl1 = new FlattenControl();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.expressionControl1 = new ExpressionControl();
			this.label1 = new System.Windows.Forms.Label();
			this.settingsPanel = new HeaderPanel();
			this.fieldSettingsControl1 = new FieldSettingsControl();
			this.mainPanel.SuspendLayout();
			this.fieldBindingPanel.SuspendLayout();
			this.AdvancedPanel.SuspendLayout();
			this.settingsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.Add(this.AdvancedPanel);
			this.mainPanel.Controls.Add(this.settingsPanel);
			this.mainPanel.Controls.Add(this.fieldBindingPanel);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Padding = new System.Windows.Forms.Padding(5);
			this.mainPanel.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.TabIndex = 0;
			// 
			// fieldBindingPanel
			// 
			this.fieldBindingPanel.BackColor = System.Drawing.SystemColors.Control;
			this.fieldBindingPanel.Controls.Add(this.pushButtonSettingsControl1);
			this.fieldBindingPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.fieldBindingPanel.Location = new System.Drawing.Point(5, 405);
			this.fieldBindingPanel.Name = "fieldBindingPanel";
			this.fieldBindingPanel.Size = new System.Drawing.Size(334, 80);
			this.fieldBindingPanel.TabIndex = 3;
			this.fieldBindingPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.fieldBindingPanel.Title = "Field binding";
			this.fieldBindingPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// pushButtonSettingsControl1
			// 
			this.pushButtonSettingsControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pushButtonSettingsControl1.Field = ((GarbeNo.PDFMergician.Core.Field)(null));
			this.pushButtonSettingsControl1.Location = new System.Drawing.Point(0, 25);
			this.pushButtonSettingsControl1.Name = "pushButtonSettingsControl1";
			this.pushButtonSettingsControl1.Size = new System.Drawing.Size(334, 55);
			this.pushButtonSettingsControl1.TabIndex = 1;
			// 
			// AdvancedPanel
			// 
			this.AdvancedPanel.BackColor = System.Drawing.SystemColors.Control;
			this.AdvancedPanel.Controls.Add(this.label1);
			this.AdvancedPanel.Controls.Add(this.expressionControl1);
			this.AdvancedPanel.Controls.Add(this.checkBox1);
			this.AdvancedPanel.Controls.Add(this.flattenControl1);
			this.AdvancedPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.AdvancedPanel.Location = new System.Drawing.Point(5, 213);
			this.AdvancedPanel.Name = "AdvancedPanel";
			this.AdvancedPanel.Size = new System.Drawing.Size(334, 192);
			this.AdvancedPanel.TabIndex = 1;
			this.AdvancedPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.AdvancedPanel.Title = "Advanced";
			this.AdvancedPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// flattenControl1
			// 
			this.flattenControl1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.flattenControl1.Field = ((GarbeNo.PDFMergician.Core.Field)(null));
			this.flattenControl1.Location = new System.Drawing.Point(8, 112);
			this.flattenControl1.Name = "flattenControl1";
			this.flattenControl1.Size = new System.Drawing.Size(320, 80);
			this.flattenControl1.TabIndex = 0;
			// 
			// checkBox1
			// 
			this.checkBox1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.checkBox1.Location = new System.Drawing.Point(8, 32);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(320, 24);
			this.checkBox1.TabIndex = 4;
			this.checkBox1.Text = "Use this field as image placeholder";
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// expressionControl1
			// 
			this.expressionControl1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.expressionControl1.Expression = null;
			this.expressionControl1.Location = new System.Drawing.Point(24, 80);
			this.expressionControl1.Name = "expressionControl1";
			this.expressionControl1.Size = new System.Drawing.Size(310, 22);
			this.expressionControl1.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "Specify expression for image data (binary, base64 or path):";
			// 
			// settingsPanel
			// 
			this.settingsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.settingsPanel.Controls.Add(this.fieldSettingsControl1);
			this.settingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.settingsPanel.Location = new System.Drawing.Point(5, 5);
			this.settingsPanel.Name = "settingsPanel";
			this.settingsPanel.Size = new System.Drawing.Size(334, 208);
			this.settingsPanel.TabIndex = 2;
			this.settingsPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.settingsPanel.Title = "Field settings";
			this.settingsPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// fieldSettingsControl1
			// 
			this.fieldSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fieldSettingsControl1.Field = ((GarbeNo.PDFMergician.Core.Field)(null));
			this.fieldSettingsControl1.Location = new System.Drawing.Point(0, 25);
			this.fieldSettingsControl1.Name = "fieldSettingsControl1";
			this.fieldSettingsControl1.Size = new System.Drawing.Size(334, 183);
			this.fieldSettingsControl1.TabIndex = 1;
			// 
			// PushButtonWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Pushbutton field";
			this.Icon = ((System.Drawing.Image)(resources.GetObject("$this.Icon")));
			this.Name = "PushButtonWorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.ResumeLayout(false);
			this.fieldBindingPanel.ResumeLayout(false);
			this.AdvancedPanel.ResumeLayout(false);
			this.settingsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			Initialize();
		}

		private void Initialize()
		{
			if (checkBox1.Checked)
			{
				if (pushButtonNode.ImageExpression == null)
				{
					// Ticking the box on a node without an expression creates an empty
					// SimpleImageExpression for the editor to bind to.
					pushButtonNode.ImageExpression = new SimpleImageExpression();
				}
				this.expressionControl1.Expression = this.pushButtonNode.ImageExpression;
				this.label1.Enabled = true;
				this.expressionControl1.Enabled = true;
				this.flattenControl1.Enabled = false;
				this.pushButtonSettingsControl1.Enabled = false;
			}
			else
			{
				
				// Unticking discards the node's image expression; ticking again starts from a new
				// empty one.
				pushButtonNode.ImageExpression = null;
				//Workaround! Always setting to null does result in all sorts of faults!!
				this.expressionControl1.Expression = new SimpleImageExpression();
				this.expressionControl1.Expression = null;
				this.label1.Enabled = false;
				this.expressionControl1.Enabled = false;
				this.flattenControl1.Enabled = true;
				this.pushButtonSettingsControl1.Enabled = true;
			}
		}
	}
}
