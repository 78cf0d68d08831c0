/*
 * Shows two radio buttons for choosing how an options field is bound: a boolean condition on each
 * option child, or an expression that names an option. SelectBindingMethod pushes a method in from
 * outside. Both CheckedChanged handlers compare the newly checked button against the stored
 * bindingMethod field. Only a user choice that differs from the stored method is passed to the
 * inherited fireBindingMethodChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Expressions;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class OptionBindingMethodControl : SelectBindingMethodControl
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton specifyBoolean;
		private System.Windows.Forms.RadioButton specifyOption;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the method last set from outside or last chosen by the user; the handlers use it
		/// to skip reporting a method that is already current.
		/// </summary>
		private GarbeNo.PDFMergician.Core.BindingMethod bindingMethod;
		
		#region Constructor & Destructor
		public OptionBindingMethodControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region SelectBindingMethodControl implementation

		public void SelectBindingMethod(BindingMethod bindingMethod)
		{
			// The field is assigned before the Checked properties change, because setting Checked
			// raises CheckedChanged; the handlers then see an equal method and report nothing. A
			// method other than Option or Boolean leaves both buttons unchecked.
			this.bindingMethod = bindingMethod;
			specifyOption.Checked = (bindingMethod == BindingMethod.Option);
			specifyBoolean.Checked = (bindingMethod == BindingMethod.Boolean);
		}
		#endregion

		#region Dispose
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
		#endregion Dispose
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.specifyOption = new System.Windows.Forms.RadioButton();
			this.specifyBoolean = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox1.Controls.Add(this.specifyOption);
			this.groupBox1.Controls.Add(this.specifyBoolean);
			this.groupBox1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(488, 120);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Option binding methods";
			// 
			// specifyOption
			// 
			this.specifyOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.specifyOption.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.specifyOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.specifyOption.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.specifyOption.Location = new System.Drawing.Point(16, 64);
			this.specifyOption.Name = "specifyOption";
			this.specifyOption.Size = new System.Drawing.Size(448, 32);
			this.specifyOption.TabIndex = 1;
			this.specifyOption.Text = "Specify an expression that evaluates to the name of one of the options (advanced" +
				")";
			this.specifyOption.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.specifyOption.CheckedChanged += new System.EventHandler(this.specifiyState_CheckedChanged);
			// 
			// specifyBoolean
			// 
			this.specifyBoolean.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.specifyBoolean.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.specifyBoolean.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.specifyBoolean.Location = new System.Drawing.Point(16, 32);
			this.specifyBoolean.Name = "specifyBoolean";
			this.specifyBoolean.Size = new System.Drawing.Size(448, 32);
			this.specifyBoolean.TabIndex = 0;
			this.specifyBoolean.Text = "Specify a boolean condition on each of the option child nodes (recommended). Cond" +
				"itions will be evaluated from top to bottom.";
			this.specifyBoolean.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.specifyBoolean.CheckedChanged += new System.EventHandler(this.specifyBoolean_CheckedChanged);
			// 
			// OptionBindingMethodControl
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionBindingMethodControl";
			this.Size = new System.Drawing.Size(504, 136);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event handling
		/// <summary>
		/// Select boolean condition radiobutton checked -> FireBindingMethodChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void specifyBoolean_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reacts only when this button becomes checked, not when its partner unchecks, and
			// only if the method differs; the assignment inside the call updates the field before
			// the event is raised.
			if (specifyBoolean.Checked && this.bindingMethod != GarbeNo.PDFMergician.Core.BindingMethod.Boolean)
			{
				this.fireBindingMethodChanged(this.bindingMethod = GarbeNo.PDFMergician.Core.BindingMethod.Boolean);
			}
		}

		/// <summary>
		/// Select expression radiobutton checked -> FireBindingMethodChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void specifiyState_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same rule as the boolean handler, for the expression choice.
			if (specifyOption.Checked && this.bindingMethod != GarbeNo.PDFMergician.Core.BindingMethod.Option)
			{
				this.fireBindingMethodChanged(this.bindingMethod = GarbeNo.PDFMergician.Core.BindingMethod.Option);
			}
		}

		#endregion // Event handling
	}
}
