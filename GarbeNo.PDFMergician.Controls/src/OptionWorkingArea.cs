/*
 * Edits an Option merge node in a working area tagged for Option by NodeTypeDescriptor. Assigning
 * MergeNode loads the option's SelectedExpression into the BooleanControl under a header panel
 * asking for a select condition. Two hidden picture boxes hold the images for the Icons list and
 * for the icon shown when an option sits under a radio button or combo box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;


namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Working area for option nodes.
	/// </summary>
	[NodeTypeDescriptor(typeof(Option))]
	public class OptionWorkingArea : WorkingArea
	{
		private Option optionNode;
		private System.Windows.Forms.Panel mainPanel;
		private BooleanControl booleanControl;
		private HeaderPanel optionPanel;
		/// <summary>
		/// These picture boxes start hidden and serve only as holders for their resource images,
		/// which Icons and GetIconForNode read.
		/// </summary>
		private System.Windows.Forms.PictureBox radioParentIcon;
		private System.Windows.Forms.PictureBox comboParentIcon;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionWorkingArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		public override MergeNode MergeNode
		{
      get
      {
        return optionNode;
      }
      set
      {
        // The incoming node is cast with as, so only an Option is kept.
        optionNode = value as Option;
        booleanControl.Expression = optionNode.SelectedExpression;
      }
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionWorkingArea));
			this.mainPanel = new System.Windows.Forms.Panel();
			this.optionPanel = new GarbeNo.PDFMergician.Controls.HeaderPanel();
			this.booleanControl = new GarbeNo.PDFMergician.Controls.BooleanControl();
			this.radioParentIcon = new System.Windows.Forms.PictureBox();
			this.comboParentIcon = new System.Windows.Forms.PictureBox();
			this.mainPanel.SuspendLayout();
			this.optionPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.Add(this.comboParentIcon);
			this.mainPanel.Controls.Add(this.radioParentIcon);
			this.mainPanel.Controls.Add(this.optionPanel);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.DockPadding.All = 5;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.TabIndex = 0;
			// 
			// optionPanel
			// 
			this.optionPanel.BackColor = System.Drawing.SystemColors.Control;
			this.optionPanel.Controls.Add(this.booleanControl);
			this.optionPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionPanel.Location = new System.Drawing.Point(5, 5);
			this.optionPanel.Name = "optionPanel";
			this.optionPanel.Size = new System.Drawing.Size(334, 91);
			this.optionPanel.TabIndex = 0;
			this.optionPanel.TextColor = System.Drawing.SystemColors.ControlText;
			this.optionPanel.Title = "Specify a select condition for this option";
			this.optionPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// booleanControl
			// 
			this.booleanControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.booleanControl.Location = new System.Drawing.Point(0, 25);
			this.booleanControl.Name = "booleanControl";
			this.booleanControl.Size = new System.Drawing.Size(334, 66);
			this.booleanControl.TabIndex = 1;
			// 
			// radioParentIcon
			// 
			this.radioParentIcon.Image = ((System.Drawing.Image)(resources.GetObject("radioParentIcon.Image")));
			this.radioParentIcon.Location = new System.Drawing.Point(128, 296);
			this.radioParentIcon.Name = "radioParentIcon";
			this.radioParentIcon.Size = new System.Drawing.Size(32, 32);
			this.radioParentIcon.TabIndex = 1;
			this.radioParentIcon.TabStop = false;
			this.radioParentIcon.Visible = false;
			// 
			// comboParentIcon
			// 
			this.comboParentIcon.Image = ((System.Drawing.Image)(resources.GetObject("comboParentIcon.Image")));
			this.comboParentIcon.Location = new System.Drawing.Point(208, 296);
			this.comboParentIcon.Name = "comboParentIcon";
			this.comboParentIcon.Size = new System.Drawing.Size(24, 32);
			this.comboParentIcon.TabIndex = 2;
			this.comboParentIcon.TabStop = false;
			this.comboParentIcon.Visible = false;
			// 
			// OptionWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Option field";
			this.Icon = ((System.Drawing.Bitmap)(resources.GetObject("$this.Icon")));
			this.Name = "OptionWorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.ResumeLayout(false);
			this.optionPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

    internal override Image[] Icons
    {
        get
        {
            // The array lists the radio-parent image first, then the combo-parent image.
            return new Image[]{this.radioParentIcon.Image, this.comboParentIcon.Image};
        }
    }

    public override Image GetIconForNode(MergeNode node)
    {
        // The parent's type picks the icon; a parent that is neither a RadioButton nor a ComboBox
        // gets the base class's icon.
        if(node.Parent is Core.RadioButton)
        {
            return radioParentIcon.Image;
        }
        if(node.Parent is Core.ComboBox)
        {
            return comboParentIcon.Image;
        }
        return base.GetIconForNode(node);
    }
	}
}
