using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits the connection string expression of an OleDbDataSource.
	/// </summary>
	public class OleDbConnectionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private ExpressionControl connectionString;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OleDbConnectionControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// On null the editor keeps its old expression.
		/// </summary>
		internal OleDbDataSource DbDataSource
		{
			set
			{
				if(value != null)
				{
					connectionString.Expression = value.ConnectionString;
				}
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
			this.label1 = new System.Windows.Forms.Label();
			this.connectionString = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(438, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Connection string";
			// 
			// connectionString
			// 
			this.connectionString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.connectionString.Expression = null;
			this.connectionString.Location = new System.Drawing.Point(8, 24);
			this.connectionString.Name = "connectionString";
			this.connectionString.Size = new System.Drawing.Size(438, 22);
			this.connectionString.TabIndex = 1;
			// 
			// OleDbConnectionControl
			// 
			this.Controls.Add(this.connectionString);
			this.Controls.Add(this.label1);
			this.DockPadding.All = 5;
			this.Name = "OleDbConnectionControl";
			this.Size = new System.Drawing.Size(454, 56);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
