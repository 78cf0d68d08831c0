/*
 * Edits one Page in a WinForms panel, so setPage must run before any user event because every
 * handler reads the stored page. setPage shows the page's path expression, evaluates it to a file
 * and fills the list with one-based page numbers. It then selects the stored zero-based index, and
 * picking another entry writes that index back. The buttons open dialogs that rescan or auto-bind
 * the page's fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class PageSettingsControl : DataSourceSettingsControl
	{
		private const string PDFFILEFILTER = "Adobe PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private FileSelectionControl path;
		private System.Windows.Forms.ComboBox pageIndex;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button sync;
		private System.Windows.Forms.Button autoBind;
		private Page page;

		public PageSettingsControl()
		{
			InitializeComponent();

			path.Filter = PDFFILEFILTER;
		}
       
		internal void setPage(Page page)
		{
			this.page = page;
            
			path.Expression = page.Path;

			pageIndex.Items.Clear();

            // If evaluating the path or counting pages throws, the list is left empty or partly
            // filled with no selection, and no error is shown.
            try
			{                
				string filePath = page.Path.Evaluate() as string;
				// Entry i shows i + 1, so list position equals PageIndex; a three-page file lists
				// 1, 2, 3, and PageIndex 2 selects "3".
				for (int i = 0, count = Page.GetPageCount(filePath); i < count; i++)
				{
					pageIndex.Items.Add(i + 1);
				}
				pageIndex.SelectedIndex = page.PageIndex;
			}
			catch
			{
			}         
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.path = new FileSelectionControl();
			this.pageIndex = new System.Windows.Forms.ComboBox();
			this.sync = new System.Windows.Forms.Button();
			this.autoBind = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "PDF document";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label2.Location = new System.Drawing.Point(8, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(304, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Page index";
			// 
			// path
			// 
			this.path.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.path.Expression = null;
			this.path.Filter = "";
			this.path.Location = new System.Drawing.Point(8, 24);
			this.path.Name = "path";
			this.path.Size = new System.Drawing.Size(304, 22);
			this.path.TabIndex = 0;
			// 
			// pageIndex
			// 
			this.pageIndex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageIndex.Location = new System.Drawing.Point(8, 80);
			this.pageIndex.Name = "pageIndex";
			this.pageIndex.Size = new System.Drawing.Size(88, 21);
			this.pageIndex.TabIndex = 1;
			this.pageIndex.SelectedIndexChanged += new System.EventHandler(this.pageIndex_SelectedIndexChanged);
			// 
			// sync
			// 
			this.sync.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.sync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sync.Location = new System.Drawing.Point(80, 112);
			this.sync.Name = "sync";
			this.sync.Size = new System.Drawing.Size(112, 23);
			this.sync.TabIndex = 2;
            this.sync.Text = "Sync fields...";
			this.sync.Click += new System.EventHandler(this.sync_Click);
			// 
			// autoBind
			// 
			this.autoBind.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.autoBind.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.autoBind.Location = new System.Drawing.Point(200, 112);
			this.autoBind.Name = "autoBind";
			this.autoBind.Size = new System.Drawing.Size(112, 23);
			this.autoBind.TabIndex = 4;
			this.autoBind.Text = "Auto-bind fields...";
			this.autoBind.Click += new System.EventHandler(this.autoBind_Click);
			// 
			// PageSettingsControl
			// 
			this.Controls.Add(this.autoBind);
			this.Controls.Add(this.sync);
			this.Controls.Add(this.pageIndex);
			this.Controls.Add(this.path);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.DockPadding.All = 5;
			this.Name = "PageSettingsControl";
			this.Size = new System.Drawing.Size(320, 144);
			this.ResumeLayout(false);

		}

		private void pageIndex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing the list in setPage leaves no selection; the page keeps its index then.
			if (pageIndex.SelectedIndex >= 0 && pageIndex.SelectedIndex != page.PageIndex)
			{
				page.PageIndex = pageIndex.SelectedIndex;
			}
		}

		private void sync_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Rebuilds the page from the current file for the dialog to compare, and any
                // exception here or in the dialog is reported in a message box.
                Page scannedPage = new Page(page.Path.Evaluate() as string, page.PageIndex);

                if (scannedPage != null)
                {
                    using (RescanFieldsDialog dialog = new RescanFieldsDialog(page, scannedPage))
                    {
                        if (DialogResult.OK == dialog.ShowDialog())
                        {
                            page.Synchronize(dialog.AddThese, dialog.RemoveThese);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to rescan");
            }
		}

		private void autoBind_Click(object sender, System.EventArgs e)
		{
			// The express wizard is used only for a project created by VisualMerge, and a page
			// without a project gets the standard wizard.
			using (AutoBindWizard wizard = page.Project != null && page.Project.Creator == Edition.VisualMerge ? new ExpressAutoBindWizard(page) : new AutoBindWizard(page))
			{
				wizard.ShowDialog();
			}
		}
	}
}
