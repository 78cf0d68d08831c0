/*
 * Editing panel for option fields, registered for radio-button and combo-box nodes. Setting
 * MergeNode pushes the node's binding method into OptionBindingMethodControl and hands the node to
 * the option and flatten controls. It then shows or hides the expression panel. When the user
 * picks another method, the BindingMethodChanged handler writes it to the node and re-runs the
 * panel selection, so visibility always follows the node's stored method.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Expressions;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Editing panel for radio-button groups and combo boxes: binding method, option expression
	/// and flattening.
	/// </summary>
	[NodeTypeDescriptor(typeof(GarbeNo.PDFMergician.Core.RadioButton))]
	[NodeTypeDescriptor(typeof(GarbeNo.PDFMergician.Core.ComboBox))]
	public class RadioButtonWorkingArea : WorkingArea
	{
		/// <summary>
		/// The node being edited; set through MergeNode and read by the change handler and
		/// selectPanel.
		/// </summary>
		private OptionsField	radioButtonNode;
		private System.Windows.Forms.Panel mainPanel;
		private HeaderPanel bindingMethodPanel;
		private GarbeNo.PDFMergician.Controls.OptionBindingMethodControl optionBindingMethodControl;
		private HeaderPanel optionPanel;
		private GarbeNo.PDFMergician.Controls.OptionControl optionControl;
		private HeaderPanel AdvancedPanel;
		private GarbeNo.PDFMergician.Controls.FlattenControl flattenControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RadioButtonWorkingArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region MergeNode implementation
		public override MergeNode MergeNode
		{
			get { return radioButtonNode; }
			set
			{
				// A node that is not an OptionsField becomes null here and the next line throws.
				radioButtonNode = value as OptionsField;

				// This only syncs the radio buttons; the control raises no BindingMethodChanged
				// for it, so nothing is written back to the node here.
				optionBindingMethodControl.SelectBindingMethod(radioButtonNode.BindingMethod);
				this.optionControl.OptionsField = this.radioButtonNode;
				this.flattenControl1.Field = radioButtonNode;
				
				selectPanel();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RadioButtonWorkingArea));
			this.mainPanel = new System.Windows.Forms.Panel();
			this.AdvancedPanel = new HeaderPanel();
			this.flattenControl1 = new GarbeNo.PDFMergician.Controls.FlattenControl();
			this.optionPanel = new HeaderPanel();
			this.optionControl = new OptionControl();
			this.bindingMethodPanel = new HeaderPanel();
			this.optionBindingMethodControl = new OptionBindingMethodControl();
			this.mainPanel.SuspendLayout();
			this.AdvancedPanel.SuspendLayout();
			this.optionPanel.SuspendLayout();
			this.bindingMethodPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.Add(this.AdvancedPanel);
			this.mainPanel.Controls.Add(this.optionPanel);
			this.mainPanel.Controls.Add(this.bindingMethodPanel);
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
			this.AdvancedPanel.Location = new System.Drawing.Point(5, 352);
			this.AdvancedPanel.Name = "AdvancedPanel";
			this.AdvancedPanel.Size = new System.Drawing.Size(314, 88);
			this.AdvancedPanel.TabIndex = 2;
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
			// optionPanel
			// 
			this.optionPanel.BackColor = System.Drawing.SystemColors.Control;
			this.optionPanel.Controls.Add(this.optionControl);
			this.optionPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionPanel.Location = new System.Drawing.Point(5, 176);
			this.optionPanel.Name = "optionPanel";
			this.optionPanel.Size = new System.Drawing.Size(314, 176);
			this.optionPanel.TabIndex = 1;
			this.optionPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.optionPanel.Title = "Specify an expression";
			this.optionPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.optionPanel.Visible = false;
			// 
			// optionControl
			// 
			this.optionControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.optionControl.Location = new System.Drawing.Point(0, 25);
			this.optionControl.Name = "optionControl";
			this.optionControl.Size = new System.Drawing.Size(314, 151);
			this.optionControl.TabIndex = 0;
			// 
			// bindingMethodPanel
			// 
			this.bindingMethodPanel.BackColor = System.Drawing.SystemColors.Control;
			this.bindingMethodPanel.Controls.Add(this.optionBindingMethodControl);
			this.bindingMethodPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.bindingMethodPanel.Location = new System.Drawing.Point(5, 5);
			this.bindingMethodPanel.Name = "bindingMethodPanel";
			this.bindingMethodPanel.Size = new System.Drawing.Size(314, 171);
			this.bindingMethodPanel.TabIndex = 0;
			this.bindingMethodPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.bindingMethodPanel.Title = "Select binding method";
			this.bindingMethodPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// optionBindingMethodControl
			// 
			this.optionBindingMethodControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.optionBindingMethodControl.Location = new System.Drawing.Point(0, 25);
			this.optionBindingMethodControl.Name = "optionBindingMethodControl";
			this.optionBindingMethodControl.Size = new System.Drawing.Size(314, 146);
			this.optionBindingMethodControl.TabIndex = 0;
			this.optionBindingMethodControl.BindingMethodChanged += new BindingMethodChangedEventHandler(this.radioButtonBindingMethodControl_BindingMethodChanged);
			// 
			// RadioButtonWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Radiobutton field";
			this.Icon = ((System.Drawing.Bitmap)(resources.GetObject("$this.Icon")));
			this.Name = "RadioButtonWorkingArea";
			this.Size = new System.Drawing.Size(324, 504);
			this.mainPanel.ResumeLayout(false);
			this.AdvancedPanel.ResumeLayout(false);
			this.optionPanel.ResumeLayout(false);
			this.bindingMethodPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void radioButtonBindingMethodControl_BindingMethodChanged(object sender, BindingMethodChangedEventArgs args)
		{
			// The node is updated before selectPanel, which reads the method from the node and not
			// from the event arguments.
			radioButtonNode.BindingMethod = args.BindingMethod;
			selectPanel();
		}

		#region private methods
		/// <summary>
		/// Select panels visibility based on binding method
		/// </summary>
		private void selectPanel()
		{
			// The expression panel is shown only for Option; every other method hides
			// it.
			this.optionPanel.Visible = radioButtonNode.BindingMethod == BindingMethod.Option;
		}


		#endregion // private methods
	}
}
