/*
 * Settings panel for an OLE DB data source. It stacks a connection editor above a query editor and
 * hands both the same data source whenever the base class calls refresh. The preview handler reads
 * the connection string, query method, command and table from the cached source and opens a
 * preview dialog. So refresh has to run before any preview.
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
	[DataSourceDescriptor(typeof(OleDbDataSource))]
	public class OleDbSettingsControl : DataSourceSettingsControl
    {
        private OleDbQueryControl oleDbQueryControl;
        private OleDbConnectionControl oleDbConnectionControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

        private OleDbDataSource oleDbDataSource;

		public OleDbSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        protected override void refresh()
        {
            // The as-cast gives null when DataSource is some other type, and both child editors
            // then receive null rather than a stale source.
            oleDbDataSource = DataSource as OleDbDataSource;
            oleDbConnectionControl.DbDataSource = oleDbDataSource;
            oleDbQueryControl.DbDataSource = oleDbDataSource;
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
            this.oleDbConnectionControl = new GarbeNo.PDFMergician.Controls.OleDbConnectionControl();
            this.SuspendLayout();
            // 
            // oleDbQueryControl
            // 
            this.oleDbQueryControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.oleDbQueryControl.DockPadding.All = 5;
            this.oleDbQueryControl.Location = new System.Drawing.Point(0, 56);
            this.oleDbQueryControl.Name = "oleDbQueryControl";
            this.oleDbQueryControl.Size = new System.Drawing.Size(464, 392);
            this.oleDbQueryControl.TabIndex = 1;
            this.oleDbQueryControl.Preview += new System.EventHandler(this.oleDbQueryControl_Preview);
            // 
            // oleDbConnectionControl
            // 
            this.oleDbConnectionControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.oleDbConnectionControl.DockPadding.All = 5;
            this.oleDbConnectionControl.Location = new System.Drawing.Point(5, 5);
            this.oleDbConnectionControl.Name = "oleDbConnectionControl";
            this.oleDbConnectionControl.Size = new System.Drawing.Size(454, 56);
            this.oleDbConnectionControl.TabIndex = 2;
            // 
            // OleDbSettingsControl
            // 
            this.Controls.Add(this.oleDbConnectionControl);
            this.Controls.Add(this.oleDbQueryControl);
            this.Description = "OLE DB";
            this.DockPadding.All = 5;
            this.Name = "OleDbSettingsControl";
            this.Size = new System.Drawing.Size(464, 400);
            this.Title = "OLE DB settings";
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Table mode maps to CommandType.TableDirect so the dialog reads the named table directly;
        /// every other query method sends Command as SQL text.
        /// </summary>
        private void oleDbQueryControl_Preview(object sender, EventArgs e)
        {
            OleDbPreviewDialog dialog = new OleDbPreviewDialog();
            dialog.ShowDialog(oleDbDataSource.ConnectionString,
                oleDbDataSource.QueryMethod == QueryMethod.Table ? CommandType.TableDirect : CommandType.Text,
                oleDbDataSource.Command, oleDbDataSource.Table);
        }
    }
}
