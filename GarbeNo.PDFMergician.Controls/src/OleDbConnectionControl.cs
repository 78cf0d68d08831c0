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
		private FileSelectionControl file;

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
		/// On null the editor keeps its old expression. An Access or text source builds its
		/// connection string from its database file or folder, so that is edited instead.
		/// </summary>
		internal OleDbDataSource DbDataSource
		{
			set
			{
				if(value != null)
				{
					connectionString.Expression = value.ConnectionString;
					file.Expression = value is MDBDataSource ? ((MDBDataSource)value).File : value is CSVDataSource ? ((CSVDataSource)value).Folder : null;
					file.Visible = file.Expression != null;
					connectionString.Visible = file.Expression == null;
					label1.Text = value is MDBDataSource ? "Database file" : value is CSVDataSource ? "Folder of text files" : "Connection string";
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
			this.file = new GarbeNo.PDFMergician.Controls.FileSelectionControl();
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
			// file
			// 
			this.file.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.file.Expression = null;
			this.file.Filter = "Access databases (*.mdb)|*.mdb|All files (*.*)|*.*";
			this.file.Location = new System.Drawing.Point(8, 24);
			this.file.Name = "file";
			this.file.Size = new System.Drawing.Size(438, 22);
			this.file.TabIndex = 2;
			this.file.Visible = false;
			// 
			// OleDbConnectionControl
			// 
			this.Controls.Add(this.file);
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
