using System.Drawing;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// An inner page of a Wizard: a white band with the step's header, summary and the wizard
	/// icon, above the step's InteriorControl.
	/// </summary>
	public class InteriorPage : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel headerPanel;
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.Label summaryLabel;
		private System.Windows.Forms.PictureBox icon;
		private InteriorControl control;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InteriorPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Shows the control below the band in place of the previous one, with its header and
		/// summary.
		/// </summary>
		public void SetControl(InteriorControl control)
		{
			if(this.control != null)
			{
				Controls.Remove(this.control);
			}
			this.control = control;
			control.Location = new Point(24, 66);
			Controls.Add(control);
			headerLabel.Text = control.Header;
			summaryLabel.Text = control.Summary;
		}

		public void SetWizardIcon(Image image)
		{
			icon.Image = image;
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
			this.headerPanel = new System.Windows.Forms.Panel();
			this.headerLabel = new System.Windows.Forms.Label();
			this.summaryLabel = new System.Windows.Forms.Label();
			this.icon = new System.Windows.Forms.PictureBox();
			this.headerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerPanel
			// 
			this.headerPanel.BackColor = System.Drawing.SystemColors.Window;
			this.headerPanel.Controls.Add(this.icon);
			this.headerPanel.Controls.Add(this.summaryLabel);
			this.headerPanel.Controls.Add(this.headerLabel);
			this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerPanel.Location = new System.Drawing.Point(0, 0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(497, 58);
			this.headerPanel.TabIndex = 0;
			// 
			// headerLabel
			// 
			this.headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.headerLabel.Location = new System.Drawing.Point(16, 8);
			this.headerLabel.Name = "headerLabel";
			this.headerLabel.Size = new System.Drawing.Size(424, 16);
			this.headerLabel.TabIndex = 0;
			// 
			// summaryLabel
			// 
			this.summaryLabel.Location = new System.Drawing.Point(32, 24);
			this.summaryLabel.Name = "summaryLabel";
			this.summaryLabel.Size = new System.Drawing.Size(408, 32);
			this.summaryLabel.TabIndex = 1;
			// 
			// icon
			// 
			this.icon.Location = new System.Drawing.Point(457, 17);
			this.icon.Name = "icon";
			this.icon.Size = new System.Drawing.Size(24, 24);
			this.icon.TabIndex = 2;
			this.icon.TabStop = false;
			// 
			// InteriorPage
			// 
			this.Controls.Add(this.headerPanel);
			this.Dock = System.Windows.Forms.DockStyle.Top;
			this.Name = "InteriorPage";
			this.Size = new System.Drawing.Size(497, 312);
			this.headerPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
