using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for MatchCase.
	/// </summary>
	public class MatchCase : InteriorControl
	{
		private System.Windows.Forms.CheckBox matchCaseCheck;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MatchCase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		internal override string Header
		{
			get
			{
				return "Case sensitivity";
			}
		}

		internal override string Summary
		{
			get
			{
				return "Match case while looking for corresponding database and PDF form fields.";
			}
		}

		/// <summary>
		/// This runs whether or not afterNext is set, so the box reflects the data on every entry,
		/// including after going back.
		/// </summary>
		internal override void Start(bool afterNext)
		{
			AutoBindData data = Data as AutoBindData;

			matchCaseCheck.Checked = data.MatchCase;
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
			this.matchCaseCheck = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// matchCaseCheck
			// 
			this.matchCaseCheck.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.matchCaseCheck.Location = new System.Drawing.Point(0, 0);
			this.matchCaseCheck.Name = "matchCaseCheck";
			this.matchCaseCheck.Size = new System.Drawing.Size(448, 24);
			this.matchCaseCheck.TabIndex = 0;
			this.matchCaseCheck.Text = "Match case";
			this.matchCaseCheck.CheckedChanged += new System.EventHandler(this.matchCaseCheck_CheckedChanged);
			// 
			// MatchCase
			// 
			this.Controls.Add(this.matchCaseCheck);
			this.Name = "MatchCase";
			this.Size = new System.Drawing.Size(450, 238);
			this.ResumeLayout(false);
		}
		#endregion

		private void matchCaseCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			AutoBindData data = Data as AutoBindData;

			// Setting Checked in Start raises this handler, which writes back the same value.
			// FindMatches reads the flag, and a cleared flag means names are compared ignoring
			// case.
			data.MatchCase = matchCaseCheck.Checked;
		}

	}
}
