/*
 * Keeps a text box and an expression's text in step. The Expression setter shows the expression's
 * text, and each edit of the box, whether typed or picked with the dialog, is written back to the
 * expression.
 */
using System;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits a path expression; the button picks the file with an open dialog.
	/// </summary>
	public class FileSelectionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox path;
		private System.Windows.Forms.Button browse;
		private Expression expression;
		private string filter = "";
		private System.ComponentModel.Container components = null;

		public FileSelectionControl()
		{
			InitializeComponent();
		}

		public Expression Expression
		{
			get { return expression; }
			set
			{
				// Cleared while the box is filled so that path_TextChanged does not write the text
				// back into the old or the new expression.
				expression = null;
				path.Text = value != null ? value.Text : "";
				expression = value;
			}
		}

		public string Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		private void path_TextChanged(object sender, EventArgs e)
		{
			if (expression != null)
			{
				expression.Text = path.Text;
			}
		}

		private void browse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = filter;
				dialog.FileName = path.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Assigning the box raises TextChanged, which stores the chosen path in the
					// expression.
					path.Text = dialog.FileName;
				}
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.path = new System.Windows.Forms.TextBox();
			this.browse = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// path
			// 
			this.path.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.path.Location = new System.Drawing.Point(0, 0);
			this.path.Name = "path";
			this.path.Size = new System.Drawing.Size(272, 20);
			this.path.TabIndex = 0;
			this.path.TextChanged += new System.EventHandler(this.path_TextChanged);
			// 
			// browse
			// 
			this.browse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.browse.Location = new System.Drawing.Point(276, 0);
			this.browse.Name = "browse";
			this.browse.Size = new System.Drawing.Size(28, 21);
			this.browse.TabIndex = 1;
			this.browse.Text = "...";
			this.browse.Click += new System.EventHandler(this.browse_Click);
			// 
			// FileSelectionControl
			// 
			this.Controls.Add(this.browse);
			this.Controls.Add(this.path);
			this.Name = "FileSelectionControl";
			this.Size = new System.Drawing.Size(304, 22);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
