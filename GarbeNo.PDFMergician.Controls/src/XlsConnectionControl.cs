/*
 * Edits an Excel data source: its file expression and whether its first row is a header. The
 * DbDataSource setter loads both into the controls, and the header check box writes changes back
 * to the source.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class XlsConnectionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox header;
		private System.Windows.Forms.GroupBox groupBox1;
		private FileSelectionControl xlsFile;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public XlsConnectionControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		internal DataSource DbDataSource
		{
			// Returns null unless an Excel source was set.
			get { return xlsDataSource; }

			set
			{
				// The as cast turns any other source kind into null, and the controls then keep
				// whatever they showed before.
				this.xlsDataSource = value as XLSDataSource;
				
				if (xlsDataSource != null)
				{
					xlsFile.Expression = xlsDataSource.File;
					header.Checked = xlsDataSource.Header;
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
				if (components != null) 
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
			this.header = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.xlsFile = new GarbeNo.PDFMergician.Controls.FileSelectionControl();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(480, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "XLS file";
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.header.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.header.Location = new System.Drawing.Point(16, 72);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size(464, 24);
			this.header.TabIndex = 2;
			this.header.Text = "First row is a header row";
			this.header.CheckedChanged += new System.EventHandler(this.header_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.xlsFile);
			this.groupBox1.Controls.Add(this.header);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(504, 104);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Excel spreadsheet";
			// 
			// xlsFile
			// 
			this.xlsFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.xlsFile.Expression = null;
			this.xlsFile.Filter = "Excel spreadsheet files (*.xls)|*.xls|All files (*.*)|*.*";
			this.xlsFile.Location = new System.Drawing.Point(16, 41);
			this.xlsFile.Name = "xlsFile";
			this.xlsFile.Size = new System.Drawing.Size(472, 22);
			this.xlsFile.TabIndex = 1;
			// 
			// XlsConnectionControl
			// 
			this.Controls.Add(this.groupBox1);
			this.DockPadding.All = 5;
			this.Name = "XlsConnectionControl";
			this.Size = new System.Drawing.Size(520, 120);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Null until DbDataSource is given an Excel source; header_CheckedChanged checks for that
		/// before writing.
		/// </summary>
		private XLSDataSource		xlsDataSource;

		private void header_CheckedChanged(object sender, EventArgs e)
		{
			// Setting header.Checked in the DbDataSource setter raises this event. The comparison
			// stops the same value from being written back; with no Excel source there is none.
			if (xlsDataSource != null && xlsDataSource.Header != header.Checked)
			{
				xlsDataSource.Header = header.Checked;
			}
		}
	}
}
