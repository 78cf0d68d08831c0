/*
 * A wizard form derived from AutoBindWizard that hands its Core page to the base constructor and
 * then applies its own client size and the welcome and finished background images, which are
 * loaded from resources keyed to this class.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GarbeNo.PDFMergician.Controls
{
	public class ExpressAutoBindWizard : AutoBindWizard
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// This constructor does not call InitializeComponent, so the size, name and images set
		/// there are not applied.
		/// </summary>
		[Obsolete]
		public ExpressAutoBindWizard()
		{
		}

        public ExpressAutoBindWizard(GarbeNo.PDFMergician.Core.Page page)
            : base(page)
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Window Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExpressAutoBindWizard));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(498, 358);
            this.FinishedBackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.FinishedBackgroundImage")));
            this.Name = "ExpressAutoBindWizard";
            this.Text = "ExpressAutoBindWizard";
            this.WelcomeBackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.WelcomeBackgroundImage")));

		}
		#endregion
	}
}
