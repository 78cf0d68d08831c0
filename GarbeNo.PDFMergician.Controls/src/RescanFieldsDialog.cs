/*
 * Compares a page with a freshly scanned copy and lists the fields to add and to remove side by
 * side. The comparison runs once, in the constructor. The two result lists are exposed unchanged
 * through AddThese and RemoveThese, so the caller applies them after the dialog returns OK.
 */
using System.Collections;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Lists the fields that a fresh scan of the PDF adds to and removes from a page; OK applies
	/// them.
	/// </summary>
	public class RescanFieldsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox addList;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox removeList;
		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button cancel;
		private ArrayList addThese = new ArrayList();
		private ArrayList removeThese = new ArrayList();
		private System.ComponentModel.Container components = null;

		public RescanFieldsDialog(Page page, Page scannedPage)
		{
			InitializeComponent();
			// The third result list gets a throwaway list, so only additions and removals are
			// kept.
			page.Compare(scannedPage, addThese, new ArrayList(), removeThese);
			Fill(addList, addThese);
			Fill(removeList, removeThese);
		}

		public ArrayList AddThese
		{
			get { return addThese; }
		}

		public ArrayList RemoveThese
		{
			get { return removeThese; }
		}

		private static void Fill(System.Windows.Forms.ListBox list, ArrayList nodes)
		{
			foreach (MergeNode node in nodes)
			{
				// E.g. a Field named Amount shows as "Amount (Field)".
				list.Items.Add(string.Format("{0} ({1})", node.Name, node.GetType().Name));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.addList = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.removeList = new System.Windows.Forms.ListBox();
			this.ok = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Fields to add";
			// 
			// addList
			// 
			this.addList.Location = new System.Drawing.Point(8, 24);
			this.addList.Name = "addList";
			this.addList.Size = new System.Drawing.Size(200, 186);
			this.addList.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(216, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Fields to remove";
			// 
			// removeList
			// 
			this.removeList.Location = new System.Drawing.Point(216, 24);
			this.removeList.Name = "removeList";
			this.removeList.Size = new System.Drawing.Size(200, 186);
			this.removeList.TabIndex = 3;
			// 
			// ok
			// 
			this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ok.Location = new System.Drawing.Point(256, 224);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 4;
			this.ok.Text = "OK";
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel.Location = new System.Drawing.Point(341, 224);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 5;
			this.cancel.Text = "Cancel";
			// 
			// RescanFieldsDialog
			// 
			this.AcceptButton = this.ok;
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(424, 256);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.ok);
			this.Controls.Add(this.removeList);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.addList);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RescanFieldsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sync fields";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
