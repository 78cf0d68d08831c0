/*
 * Shows a preview of one expression in a list: each value it yields, then every message the
 * project logged while those values were produced. The constructor only stores the project and
 * expression. The Load handler does the work: it subscribes to the project's Message event while
 * the values are enumerated, then appends the collected messages.
 */
using System;
using System.Collections;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Lists the values an expression takes while its node is previewed, followed by the
	/// messages the project logs during that preview.
	/// </summary>
	public class PreviewExpressionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.ListBox values;
		private System.Windows.Forms.Button closeButton;
		private Project project;
		private Expression expression;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// node supplies only the window title and is not kept.
		/// </summary>
		public PreviewExpressionDialog(Project project, Expression expression, MergeNode node)
		{
			this.project = project;
			this.expression = expression;
			InitializeComponent();
			Text = "Preview of " + node.Name;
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
			this.label = new System.Windows.Forms.Label();
			this.values = new System.Windows.Forms.ListBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label.Location = new System.Drawing.Point(8, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(376, 16);
			this.label.TabIndex = 0;
			this.label.Text = "Values of the expression during the merge";
			// 
			// values
			// 
			this.values.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.values.HorizontalScrollbar = true;
			this.values.IntegralHeight = false;
			this.values.Location = new System.Drawing.Point(8, 24);
			this.values.Name = "values";
			this.values.Size = new System.Drawing.Size(376, 200);
			this.values.TabIndex = 1;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.closeButton.Location = new System.Drawing.Point(309, 234);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = "Close";
			// 
			// PreviewExpressionDialog
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.values);
			this.Controls.Add(this.label);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreviewExpressionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.PreviewExpressionDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void PreviewExpressionDialog_Load(object sender, System.EventArgs e)
		{
			ArrayList messages = new ArrayList();
			// Messages are buffered instead of added straight to the list, so they always follow
			// the values, even when evaluation fails partway.
			Core.MessageEventHandler handler = delegate(object s, Core.MessageEventArgs args) { messages.Add(args.Message); };
			project.Message += handler;
			try
			{
				foreach(object value in PreviewCollection.Create(expression))
				{
					values.Items.Add(value == null ? "(null)" : value.ToString());
				}
			}
			catch(Exception ex)
			{
				// Values already listed stay; e.g. yielding 1 and null, then failing with "x",
				// lists 1, (null), Error: x.
				values.Items.Add("Error: " + ex.Message);
			}
			finally
			{
				project.Message -= handler;
			}
			foreach(Core.Message message in messages)
			{
				values.Items.Add(message.Severity + ": " + message.Text);
			}
		}
	}
}
