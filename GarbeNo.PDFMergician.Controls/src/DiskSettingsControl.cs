/*
 * Binds a DiskExporter's settings to two expression editors and two check boxes. refresh copies
 * the exporter's values into the editors and boxes. The CheckedChanged handlers write the box
 * states back to the exporter, but only when they differ from its current values.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits the folder, file name and overwrite settings of a DiskExporter.
	/// </summary>
	public class DiskSettingsControl : ExporterSettingsControl
	{
		private System.Windows.Forms.Label folderLabel;
		private ExpressionControl folder;
		private System.Windows.Forms.Label fileLabel;
		private ExpressionControl file;
		private System.Windows.Forms.CheckBox createIfNotExists;
		private System.Windows.Forms.CheckBox overwriteExistingFiles;
		/// <summary>
		/// Stays null until refresh finds a DiskExporter, and while it is null the check-box
		/// handlers write nothing.
		/// </summary>
		private DiskExporter diskExporter;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DiskSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void refresh()
		{
			// Assigned before the check boxes change, and their handlers skip the write back when
			// the value is already the exporter's.
			diskExporter = Exporter as DiskExporter;
			// Any other exporter type, or none, leaves the editors and boxes holding their
			// previous values.
			if(diskExporter != null)
			{
				folder.Expression = diskExporter.Folder;
				file.Expression = diskExporter.File;
				createIfNotExists.Checked = diskExporter.CreateIfNotExists;
				overwriteExistingFiles.Checked = diskExporter.OverwriteExistingFiles;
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
			this.folderLabel = new System.Windows.Forms.Label();
			this.folder = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.fileLabel = new System.Windows.Forms.Label();
			this.file = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.createIfNotExists = new System.Windows.Forms.CheckBox();
			this.overwriteExistingFiles = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// folderLabel
			// 
			this.folderLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.folderLabel.Location = new System.Drawing.Point(8, 8);
			this.folderLabel.Name = "folderLabel";
			this.folderLabel.Size = new System.Drawing.Size(286, 16);
			this.folderLabel.TabIndex = 0;
			this.folderLabel.Text = "Folder";
			// 
			// folder
			// 
			this.folder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.folder.Expression = null;
			this.folder.Location = new System.Drawing.Point(8, 24);
			this.folder.Name = "folder";
			this.folder.Size = new System.Drawing.Size(286, 22);
			this.folder.TabIndex = 1;
			// 
			// fileLabel
			// 
			this.fileLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.fileLabel.Location = new System.Drawing.Point(8, 56);
			this.fileLabel.Name = "fileLabel";
			this.fileLabel.Size = new System.Drawing.Size(286, 16);
			this.fileLabel.TabIndex = 2;
			this.fileLabel.Text = "File name";
			// 
			// file
			// 
			this.file.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.file.Expression = null;
			this.file.Location = new System.Drawing.Point(8, 72);
			this.file.Name = "file";
			this.file.Size = new System.Drawing.Size(286, 22);
			this.file.TabIndex = 3;
			// 
			// createIfNotExists
			// 
			this.createIfNotExists.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.createIfNotExists.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.createIfNotExists.Location = new System.Drawing.Point(8, 104);
			this.createIfNotExists.Name = "createIfNotExists";
			this.createIfNotExists.Size = new System.Drawing.Size(286, 16);
			this.createIfNotExists.TabIndex = 4;
			this.createIfNotExists.Text = "Create the folder if it does not exist";
			this.createIfNotExists.CheckedChanged += new System.EventHandler(this.createIfNotExists_CheckedChanged);
			// 
			// overwriteExistingFiles
			// 
			this.overwriteExistingFiles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.overwriteExistingFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.overwriteExistingFiles.Location = new System.Drawing.Point(8, 128);
			this.overwriteExistingFiles.Name = "overwriteExistingFiles";
			this.overwriteExistingFiles.Size = new System.Drawing.Size(286, 16);
			this.overwriteExistingFiles.TabIndex = 5;
			this.overwriteExistingFiles.Text = "Overwrite existing files";
			this.overwriteExistingFiles.CheckedChanged += new System.EventHandler(this.overwriteExistingFiles_CheckedChanged);
			// 
			// DiskSettingsControl
			// 
			this.Controls.Add(this.overwriteExistingFiles);
			this.Controls.Add(this.createIfNotExists);
			this.Controls.Add(this.file);
			this.Controls.Add(this.fileLabel);
			this.Controls.Add(this.folder);
			this.Controls.Add(this.folderLabel);
			this.Description = "Save to disk";
			this.Title = "Save-to-disk settings";
			this.Name = "DiskSettingsControl";
			this.Size = new System.Drawing.Size(302, 167);
			this.ResumeLayout(false);

		}
		#endregion

		private void createIfNotExists_CheckedChanged(object sender, System.EventArgs e)
		{
			if(diskExporter != null && diskExporter.CreateIfNotExists != createIfNotExists.Checked)
			{
				diskExporter.CreateIfNotExists = createIfNotExists.Checked;
			}
		}

		/// <summary>
		/// Uses the same compare-then-write pattern as the folder-creation box, applied to the
		/// overwrite flag.
		/// </summary>
		private void overwriteExistingFiles_CheckedChanged(object sender, System.EventArgs e)
		{
			if(diskExporter != null && diskExporter.OverwriteExistingFiles != overwriteExistingFiles.Checked)
			{
				diskExporter.OverwriteExistingFiles = overwriteExistingFiles.Checked;
			}
		}
	}
}
