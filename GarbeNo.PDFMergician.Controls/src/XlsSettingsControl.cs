/*
 * Settings panel for an Excel spreadsheet source, using the same OLE DB query editor and preview
 * dialog as the OLE DB panel. Refresh hands the cached source to an Excel-specific connection
 * editor and to the query editor. Preview reads that cached source and passes its connection
 * string, command type, command and table to the dialog. So refresh must come first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Core;
using TallComponents.PDF;

namespace GarbeNo.PDFMergician.Controls
{
	[DataSourceDescriptor(typeof(XLSDataSource))]
	public class XlsSettingsControl : DataSourceSettingsControl
    {
        private XLSDataSource xlsDataSource;
        private OleDbQueryControl oleDbQueryControl;
        private XlsConnectionControl xlsConnectionControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public XlsSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        protected override void refresh()
        {
            // If DataSource is not an XLSDataSource the cast yields null, and null is what both
            // editors receive.
            xlsDataSource = DataSource as XLSDataSource;
            xlsConnectionControl.DbDataSource = xlsDataSource;
            oleDbQueryControl.DbDataSource = xlsDataSource;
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
            this.oleDbQueryControl = new GarbeNo.PDFMergician.Controls.OleDbQueryControl();
            this.xlsConnectionControl = new GarbeNo.PDFMergician.Controls.XlsConnectionControl();
            this.SuspendLayout();
            // 
            // oleDbQueryControl
            // 
            this.oleDbQueryControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.oleDbQueryControl.DockPadding.All = 5;
            this.oleDbQueryControl.Location = new System.Drawing.Point(0, 128);
            this.oleDbQueryControl.Name = "oleDbQueryControl";
            this.oleDbQueryControl.Size = new System.Drawing.Size(520, 376);
            this.oleDbQueryControl.TabIndex = 1;
            this.oleDbQueryControl.Preview += new System.EventHandler(this.oleDbQueryControl_Preview);
            // 
            // xlsConnectionControl
            // 
            this.xlsConnectionControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.xlsConnectionControl.DockPadding.All = 5;
            this.xlsConnectionControl.Location = new System.Drawing.Point(5, 5);
            this.xlsConnectionControl.Name = "xlsConnectionControl";
            this.xlsConnectionControl.Size = new System.Drawing.Size(510, 120);
            this.xlsConnectionControl.TabIndex = 2;
            // 
            // XlsSettingsControl
            // 
            this.Controls.Add(this.xlsConnectionControl);
            this.Controls.Add(this.oleDbQueryControl);
            this.Description = "XLS (Excel spreadsheet)";
            this.DockPadding.All = 5;
            this.Name = "XlsSettingsControl";
            this.Size = new System.Drawing.Size(520, 472);
            this.Title = "XLS settings";
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// QueryMethod.Table becomes TableDirect and any other value becomes Text, so the dialog
        /// either opens Table or runs Command.
        /// </summary>
        private void oleDbQueryControl_Preview(object sender, EventArgs e)
        {
            OleDbPreviewDialog dialog = new OleDbPreviewDialog();
            dialog.ShowDialog(xlsDataSource.ConnectionString,
                xlsDataSource.QueryMethod == QueryMethod.Table ? CommandType.TableDirect : CommandType.Text,
                xlsDataSource.Command, xlsDataSource.Table);
        }
    }
}
