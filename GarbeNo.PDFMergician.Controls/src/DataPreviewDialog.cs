using System;
using System.Collections;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Base of the data preview dialogs. The user picks one of the previewed sources and one of
	/// the previewed queries; the subclass then fills its data control, shown in the panel, and
	/// reports the number of rows.
	/// </summary>
	public abstract class DataPreviewDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label firstLabel;
		private System.Windows.Forms.ListBox firstList;
		private System.Windows.Forms.Label secondLabel;
		private System.Windows.Forms.ListBox secondList;
		protected System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label countLabel;
		private System.Windows.Forms.Button closeButton;

		/// <summary>
		/// The values to choose from, set by the subclass before the dialog is shown.
		/// </summary>
		protected ArrayList sourceList, queryList;

		/// <summary>
		/// The chosen source and query, set before fillDataControl is called.
		/// </summary>
		protected string source, query;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DataPreviewDialog()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		protected abstract System.Windows.Forms.Control DataControl { get; }

		protected abstract void fillDataControl();

		protected abstract string FirstLabel { get; }

		protected abstract string SecondLabel { get; }

		protected abstract string Title { get; }

		protected void SetNumberOfItems(int count)
		{
			countLabel.Text = count == 1 ? "1 row" : count + " rows";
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
			this.firstLabel = new System.Windows.Forms.Label();
			this.firstList = new System.Windows.Forms.ListBox();
			this.secondLabel = new System.Windows.Forms.Label();
			this.secondList = new System.Windows.Forms.ListBox();
			this.panel = new System.Windows.Forms.Panel();
			this.countLabel = new System.Windows.Forms.Label();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// firstLabel
			// 
			this.firstLabel.Location = new System.Drawing.Point(8, 8);
			this.firstLabel.Name = "firstLabel";
			this.firstLabel.Size = new System.Drawing.Size(280, 16);
			this.firstLabel.TabIndex = 0;
			// 
			// firstList
			// 
			this.firstList.HorizontalScrollbar = true;
			this.firstList.IntegralHeight = false;
			this.firstList.Location = new System.Drawing.Point(8, 24);
			this.firstList.Name = "firstList";
			this.firstList.Size = new System.Drawing.Size(280, 96);
			this.firstList.TabIndex = 1;
			this.firstList.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			// 
			// secondLabel
			// 
			this.secondLabel.Location = new System.Drawing.Point(304, 8);
			this.secondLabel.Name = "secondLabel";
			this.secondLabel.Size = new System.Drawing.Size(280, 16);
			this.secondLabel.TabIndex = 2;
			// 
			// secondList
			// 
			this.secondList.HorizontalScrollbar = true;
			this.secondList.IntegralHeight = false;
			this.secondList.Location = new System.Drawing.Point(304, 24);
			this.secondList.Name = "secondList";
			this.secondList.Size = new System.Drawing.Size(280, 96);
			this.secondList.TabIndex = 3;
			this.secondList.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			// 
			// panel
			// 
			this.panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel.Location = new System.Drawing.Point(8, 128);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(576, 248);
			this.panel.TabIndex = 4;
			// 
			// countLabel
			// 
			this.countLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.countLabel.Location = new System.Drawing.Point(8, 388);
			this.countLabel.Name = "countLabel";
			this.countLabel.Size = new System.Drawing.Size(280, 16);
			this.countLabel.TabIndex = 5;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.closeButton.Location = new System.Drawing.Point(509, 384);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 6;
			this.closeButton.Text = "Close";
			// 
			// DataPreviewDialog
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(592, 416);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.countLabel);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.secondList);
			this.Controls.Add(this.secondLabel);
			this.Controls.Add(this.firstList);
			this.Controls.Add(this.firstLabel);
			this.MinimizeBox = false;
			this.Name = "DataPreviewDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.DataPreviewDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void DataPreviewDialog_Load(object sender, System.EventArgs e)
		{
			Text = Title;
			firstLabel.Text = FirstLabel;
			secondLabel.Text = SecondLabel;
			DataControl.Dock = DockStyle.Fill;
			fillList(firstList, sourceList);
			fillList(secondList, queryList);
		}

		/// <summary>
		/// Selects the first value, so a single source and query are shown straight away.
		/// </summary>
		private static void fillList(ListBox list, ArrayList values)
		{
			list.Items.Clear();
			if(values != null)
			{
				foreach(object value in values)
				{
					list.Items.Add(Convert.ToString(value));
				}
			}
			if(list.Items.Count > 0)
			{
				list.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Fills the data control once a source and a query are both chosen.
		/// </summary>
		private void list_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(firstList.SelectedItem != null && secondList.SelectedItem != null)
			{
				source = (string)firstList.SelectedItem;
				query = (string)secondList.SelectedItem;
				countLabel.Text = "";
				DataControl.Visible = true;
				fillDataControl();
			}
		}
	}
}
