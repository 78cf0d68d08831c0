/*
 * Wizard step that lists the suggested field bindings and lets the user choose which to apply. On
 * Load it fills a checkable list from the shared AutoBindData and tags each row with its
 * AutoBinding. Check changes are written back to that binding's Include flag. Preview briefly
 * applies the selected suggestion to the field's expression so its result can be shown.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for ConfirmBindings.
	/// </summary>
	public class ConfirmBindings : InteriorControl
	{
		private System.Windows.Forms.ListView bindingsListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button checkAll;
		private System.Windows.Forms.Button clearAll;
		private System.Windows.Forms.Button previewButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConfirmBindings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
			this.bindingsListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.checkAll = new System.Windows.Forms.Button();
			this.clearAll = new System.Windows.Forms.Button();
			this.previewButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// bindingsListView
			// 
			this.bindingsListView.Activation = System.Windows.Forms.ItemActivation.TwoClick;
			this.bindingsListView.CheckBoxes = true;
			this.bindingsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.columnHeader1,
																								this.columnHeader2});
			this.bindingsListView.FullRowSelect = true;
			this.bindingsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.bindingsListView.Location = new System.Drawing.Point(0, 0);
			this.bindingsListView.MultiSelect = false;
			this.bindingsListView.Name = "bindingsListView";
			this.bindingsListView.Size = new System.Drawing.Size(450, 208);
			this.bindingsListView.TabIndex = 0;
			this.bindingsListView.View = System.Windows.Forms.View.Details;
			this.bindingsListView.SelectedIndexChanged += new System.EventHandler(this.bindingsListView_SelectedIndexChanged);
			this.bindingsListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.bindingsListView_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Form field";
			this.columnHeader1.Width = 118;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Suggested binding";
			this.columnHeader2.Width = 322;
			// 
			// checkAll
			// 
			this.checkAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkAll.Location = new System.Drawing.Point(376, 216);
			this.checkAll.Name = "checkAll";
			this.checkAll.TabIndex = 1;
			this.checkAll.Text = "Check all";
			this.checkAll.Click += new System.EventHandler(this.checkAll_Click);
			// 
			// clearAll
			// 
			this.clearAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.clearAll.Location = new System.Drawing.Point(296, 216);
			this.clearAll.Name = "clearAll";
			this.clearAll.TabIndex = 2;
			this.clearAll.Text = "Clear all";
			this.clearAll.Click += new System.EventHandler(this.clearAll_Click);
			// 
			// previewButton
			// 
			this.previewButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.previewButton.Location = new System.Drawing.Point(0, 216);
			this.previewButton.Name = "previewButton";
			this.previewButton.TabIndex = 3;
			this.previewButton.Text = "Preview";
			this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
			// 
			// ConfirmBindings
			// 
			this.Controls.Add(this.previewButton);
			this.Controls.Add(this.clearAll);
			this.Controls.Add(this.checkAll);
			this.Controls.Add(this.bindingsListView);
			this.Name = "ConfirmBindings";
			this.Size = new System.Drawing.Size(450, 238);
			this.Load += new System.EventHandler(this.ConfirmBindings_Load);
			this.ResumeLayout(false);

		}
		#endregion

		internal override string Header
		{
			get
			{
				return "Confirm bindings";
			}
		}

		internal override string Summary
		{
			get
			{
				return "Only fields that could be matched are displayed. Uncheck items that you do not want to bind. Check items of which the current binding should be overridden.";
			}
		}

		private void ConfirmBindings_Load(object sender, System.EventArgs e)
		{
			AutoBindData data = Data as AutoBindData;

			ArrayList bindingList = data.AutoBindings;

			foreach(AutoBinding binding in bindingList)
			{
				// A binding gets a row only if its AutoBindType exists and is itself included; all
				// other bindings stay out of the list and keep their Include value.
				if(binding.AutoBindType != null && binding.AutoBindType.Include)
				{
					ListViewItem item = new ListViewItem(binding.Field.Name);
					bindingsListView.Items.Add(item);

					item.SubItems.Add(binding.SuggestedBinding);

					// Tag is set before Checked so that an ItemCheck raised by the assignment can
					// already find its binding.
					item.Tag = binding;
					item.Checked = binding.Include;
				}
			}

			updatePreviewButtonState();
		}

		private void updatePreviewButtonState()
		{
			// Preview works on one selected row, so the button is enabled only while a row is
			// selected.
			previewButton.Enabled = (bindingsListView.SelectedItems.Count > 0);
		}

		private void bindingsListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			ListViewItem item = bindingsListView.Items[e.Index];

			if(item != null)
			{
				AutoBinding binding = item.Tag as AutoBinding;
				// ItemCheck is raised before the row's Checked value changes, so the new state is
				// read from e.NewValue rather than from item.Checked.
				binding.Include = (e.NewValue == CheckState.Checked);
			}
		}

		private void clearAll_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in bindingsListView.Items)
			{
				// Each change goes through bindingsListView_ItemCheck, which updates that row's
				// binding.
				item.Checked = false;
			}
		}

		private void checkAll_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in bindingsListView.Items)
			{
				item.Checked = true;
			}
		}

		private void previewButton_Click(object sender, System.EventArgs e)
		{
			if(bindingsListView.SelectedItems.Count > 0)
			{
				ListViewItem item = bindingsListView.SelectedItems[0];
				AutoBinding binding = item.Tag as AutoBinding;

				if(binding.Field.Expression != null)
				{

					// store current binding
					String oldBinding = binding.Field.Expression.Text;

					// The suggested text is written into the field's live expression so the dialog
					// evaluates it against the field's project. The old text is put back after the
					// dialog closes, leaving the stored binding as it was.
					binding.Field.Expression.Text = binding.SuggestedBinding;

					using (PreviewExpressionDialog dlg = new PreviewExpressionDialog(binding.Field.Project, binding.Field.Expression, binding.Field))
					{
						dlg.ShowDialog();
					}

					// restore binding
					binding.Field.Expression.Text = oldBinding;
				}
			}
		}

		private void bindingsListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			updatePreviewButtonState();
		}
	}
}
