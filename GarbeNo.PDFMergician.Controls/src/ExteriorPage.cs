using System.Drawing;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// The welcome and finish pages of a Wizard: a background image on the left, with a header
	/// and a summary beside it. Docked to the top, so it spans the wizard as the form scales.
	/// </summary>
	public class ExteriorPage : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox background;
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.Label summaryLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExteriorPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public string Header
		{
			get { return headerLabel.Text; }
			set { headerLabel.Text = value; }
		}

		public string Summary
		{
			get { return summaryLabel.Text; }
			set { summaryLabel.Text = value; }
		}

		public Image WizardBackground
		{
			get { return background.Image; }
			set { background.Image = value; }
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
			this.background = new System.Windows.Forms.PictureBox();
			this.headerLabel = new System.Windows.Forms.Label();
			this.summaryLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// background
			// 
			this.background.Dock = System.Windows.Forms.DockStyle.Left;
			this.background.Location = new System.Drawing.Point(0, 0);
			this.background.Name = "background";
			this.background.Size = new System.Drawing.Size(164, 312);
			this.background.TabIndex = 0;
			this.background.TabStop = false;
			// 
			// headerLabel
			// 
			this.headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.headerLabel.Location = new System.Drawing.Point(176, 16);
			this.headerLabel.Name = "headerLabel";
			this.headerLabel.Size = new System.Drawing.Size(305, 48);
			this.headerLabel.TabIndex = 1;
			// 
			// summaryLabel
			// 
			this.summaryLabel.Location = new System.Drawing.Point(176, 72);
			this.summaryLabel.Name = "summaryLabel";
			this.summaryLabel.Size = new System.Drawing.Size(305, 224);
			this.summaryLabel.TabIndex = 2;
			// 
			// ExteriorPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.summaryLabel);
			this.Controls.Add(this.headerLabel);
			this.Controls.Add(this.background);
			this.Dock = System.Windows.Forms.DockStyle.Top;
			this.Name = "ExteriorPage";
			this.Size = new System.Drawing.Size(497, 312);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
