/*
 * Provides a base wizard form with three page kinds: a welcome page, an interior page hosting a
 * control supplied by a subclass, and a finished page. Subclasses fill in Title, the summaries,
 * GetControl, Finish and WizardIcon. Wizard_Load builds the pages and shows step 0. Next and Back
 * move the shared step counter and ask GetControl(from, to) for the control of the new step. A
 * null control after step 0 means the finished page, where Next calls Finish and closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for Wizard.
	/// </summary>
	public class Wizard : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox horizontalRulePicture;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button backButton;
		private System.Drawing.Image welcomePageBackground;
		private System.Drawing.Image finishedPageBackground;
		
		/// <summary>
		/// Step 0 is the welcome page. Each higher step shows an interior control until GetControl
		/// returns null.
		/// </summary>
		private int step;
		private ExteriorPage welcomePage, finishedPage;
		private InteriorPage interiorPage;
		private InteriorControl interiorControl;
		
		private System.ComponentModel.Container components = null;

		
		public Wizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Wizard));
            this.horizontalRulePicture = new System.Windows.Forms.PictureBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // horizontalRulePicture
            // 
            this.horizontalRulePicture.Image = ((System.Drawing.Image)(resources.GetObject("horizontalRulePicture.Image")));
            this.horizontalRulePicture.Location = new System.Drawing.Point(0, 312);
            this.horizontalRulePicture.Name = "horizontalRulePicture";
            this.horizontalRulePicture.Size = new System.Drawing.Size(497, 2);
            this.horizontalRulePicture.TabIndex = 1;
            this.horizontalRulePicture.TabStop = false;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(408, 325);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            // 
            // nextButton
            // 
            this.nextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.nextButton.Location = new System.Drawing.Point(321, 325);
            this.nextButton.Name = "nextButton";
            this.nextButton.TabIndex = 3;
            this.nextButton.Text = "Next >";
            this.nextButton.Click += new System.EventHandler(this.NextButton_Click);
            // 
            // backButton
            // 
            this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.backButton.Location = new System.Drawing.Point(244, 325);
            this.backButton.Name = "backButton";
            this.backButton.TabIndex = 4;
            this.backButton.Text = "< Back";
            this.backButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // Wizard
            // 
            this.AcceptButton = this.nextButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(498, 358);
            this.ControlBox = false;
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.horizontalRulePicture);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Wizard";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Auto-Bind Wizard";
            this.Load += new System.EventHandler(this.Wizard_Load);
            this.ResumeLayout(false);

		}
		#endregion
		
		
		protected virtual string Title
		{
			get
			{
				return "";
			}
		}
		
		protected virtual string WelcomeSummary
		{
			get
			{
				return "";
			}
		}
		
		protected virtual string FinishSummary
		{
			get
			{
				return "";
			}
		}
		
		protected virtual InteriorControl GetControl(int from, int to)
		{
			return null;
		}
		
		protected virtual void Finish()
		{
		}
		
		protected virtual System.Drawing.Image WizardIcon
		{
			get
			{
				return null;
			}
		}
		
		
		/// <summary>
		/// Visibility and button states are derived from step and interiorControl, so
		/// interiorControl must already be set for the new step. For example, step 3 with a null
		/// control shows the finished page, and the Next button reads "Finished".
		/// </summary>
		private void next(int nextStep)
		{
			step = nextStep;
			
			welcomePage.Visible = (step == 0);
			finishedPage.Visible = (interiorControl == null && step > 0);
			interiorPage.Visible = (interiorControl != null);
			
			backButton.Enabled = (step > 0);
			nextButton.Text = (interiorControl == null && step > 0) ? "Finished" : "Next >";
			
			nextButton.Enabled = true;
		}
		
		private void Wizard_Load(object sender, System.EventArgs e)
		{
			// With the default empty Title, the caption becomes " Wizard".
			this.Text = String.Format ("{0} Wizard", Title);
			
			welcomePage = new ExteriorPage();
			welcomePage.Left = welcomePage.Top = 0;
			welcomePage.Header = String.Format ("Welcome to the {0} Wizard", Title);
			welcomePage.Summary = WelcomeSummary;
			welcomePage.Visible = false;
			
			// An image assigned before loading waits in the field and is applied here. After
			// loading, the property setters apply it to the page directly.
			if (welcomePageBackground != null)
			{
				welcomePage.WizardBackground = welcomePageBackground;
			}
			
			this.Controls.Add(welcomePage);
			
			interiorPage = new InteriorPage();
			interiorPage.Left = welcomePage.Top = 0;
			interiorPage.Visible = false;
			
			this.Controls.Add(interiorPage);
			
			finishedPage = new ExteriorPage();
			finishedPage.Left = welcomePage.Top = 0;
			finishedPage.Header = String.Format ("The {0} Wizard has Finished", Title);
			finishedPage.Summary = FinishSummary;
			finishedPage.Visible = false;
			
			if (finishedPageBackground != null)
			{
				finishedPage.WizardBackground = finishedPageBackground;
			}
			
			this.Controls.Add(finishedPage);
			
			next(0);
		}

		/// <summary>
		/// On the finished page this ends the wizard. Otherwise it advances the step; going from
		/// the welcome page calls GetControl(0, 1). Start(true) runs only after next(), once the
		/// interior page is visible.
		/// </summary>
		private void NextButton_Click(object sender, System.EventArgs e)
		{
			if (interiorControl == null && step > 0)
			{
				Finish();
				
				this.Close();
			}
			else
			{
				step++;
				
				interiorControl = GetControl(step-1, step);
				
				if (interiorControl != null)
				{
					interiorPage.SetControl(interiorControl);
				}
				
				next(step);
								
				if (interiorControl != null)
				{
					interiorControl.Start(true);
					interiorPage.SetWizardIcon(WizardIcon);
				}
			}
		}

		/// <summary>
		/// Going back from step 2 calls GetControl(2, 1), and Start(false) tells the control it was
		/// reached backwards. The Back button is disabled at step 0, so clicking it cannot take
		/// step below 0.
		/// </summary>
		private void BackButton_Click(object sender, System.EventArgs e)
		{
			step--;
			
			interiorControl = GetControl(step+1, step);
			
			if (interiorControl != null)
			{
				interiorPage.SetControl(interiorControl);
			}
			
			next(step);
			
			if (interiorControl != null)
			{
				interiorControl.Start(false);
			}
		}
		
		/// <summary>
		/// next() sets Enabled back to true on every step change, so disabling this button from
		/// outside lasts only until the next move.
		/// </summary>
		public Button NextButton
		{
			get
			{
				return nextButton;
			}
		}
		
		/// <summary>
		/// Once the page exists, the getter reads the page's image; before that, it reads the
		/// stored field.
		/// </summary>
		public Image WelcomeBackgroundImage
		{
			get
			{
				return welcomePage == null ? welcomePageBackground : welcomePage.WizardBackground;
			}
			set
			{
				welcomePageBackground = value;
				
				if (welcomePage != null)
				{
					welcomePage.WizardBackground = value;
				}
			}
		}
		
		public Image FinishedBackgroundImage
		{
			get
			{
				return finishedPage == null ? finishedPageBackground : finishedPage.WizardBackground;
			}
			set
			{
				finishedPageBackground = value;
				
				if (finishedPage != null)
				{
					finishedPage.WizardBackground = value;
				}
			}
		}

	}
}
