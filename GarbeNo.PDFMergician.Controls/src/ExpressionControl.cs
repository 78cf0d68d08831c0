/*
 * Wraps an expression Editor with an eye icon that previews the expression's result. The
 * Expression property feeds the editor, and editor changes are passed on as ExpressionChanged. A
 * click on the icon first raises BeforePreview, which listeners can cancel. It then opens
 * PreviewExpressionDialog, but only when the expression's resolver is a MergeNode that has a
 * Project. The control's height follows the editor's height.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Expressions;
using GarbeNo.PDFMergician.Expressions.UI;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for ExpressionControl.
	/// </summary>
	public class ExpressionControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox pictureEye;
		private GarbeNo.PDFMergician.Expressions.UI.Editor editor;
		private System.ComponentModel.Container components = null;
		public event System.EventHandler ExpressionChanged;
		public event System.ComponentModel.CancelEventHandler BeforePreview;

		private GarbeNo.PDFMergician.Expressions.Expression expression = null;

		public ExpressionControl()
		{
			InitializeComponent();
		}
		public GarbeNo.PDFMergician.Expressions.Expression Expression
		{
			get 
			{
				return expression;
			}
			set
			{
				expression = value;
				// A null value empties the editor, so it no longer shows the previous expression.
				editor.Expression = expression;
				if (expression == null)
				{
					editor.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// sets the multline property
		/// </summary>
		[DefaultValue(false)]
		public bool Multiline
		{
			get
			{
				return editor.Multiline;
			}
			set
			{
				editor.Multiline = value;
			}
		}

		/// <summary>
		/// Reads and writes go through the current expression, so Expression must be set first. The
		/// setter copies expression.Text back into the editor, so the editor shows the text as the
		/// expression holds it.
		/// </summary>
		public string Text
		{
			get 
			{
				return expression.Text;
			}
			set 
			{
				expression.Text = value;
				editor.Text = expression.Text;
			}
		}

		#region Component Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExpressionControl));
			this.pictureEye = new System.Windows.Forms.PictureBox();
			this.editor = new GarbeNo.PDFMergician.Expressions.UI.Editor();
			this.SuspendLayout();
			//
			// pictureEye
			//
			this.pictureEye.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureEye.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureEye.Image = ((System.Drawing.Image)(resources.GetObject("pictureEye.Image")));
			this.pictureEye.Location = new System.Drawing.Point(152, 4);
			this.pictureEye.Name = "pictureEye";
			this.pictureEye.Size = new System.Drawing.Size(16, 16);
			this.pictureEye.TabIndex = 1;
			this.pictureEye.TabStop = false;
			this.pictureEye.Click += new System.EventHandler(this.pictureEye_Click);
			//
			// editor
			//
			this.editor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.editor.Expression = null;
			this.editor.Location = new System.Drawing.Point(0, 0);
			this.editor.Name = "editor";
			this.editor.Size = new System.Drawing.Size(144, 22);
			this.editor.TabIndex = 0;
			this.editor.ExpressionChanged += new System.EventHandler(this.editor_ExpressionChanged);
			this.editor.Resize += new System.EventHandler(this.editor_Resize);
			//
			// ExpressionControl
			//
			this.Controls.Add(this.editor);
			this.Controls.Add(this.pictureEye);
			this.Name = "ExpressionControl";
			this.Size = new System.Drawing.Size(176, 22);
			this.Load += new System.EventHandler(this.ExpressionControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void pictureEye_Click(object sender, System.EventArgs e)
		{
			if (FireBeforePreview())
			{
				// The preview needs a MergeNode resolver and its Project. If Expression is null,
				// or either of these is missing, the click does nothing.
				MergeNode node = Expression == null ? null : Expression.ExpressionResolver as MergeNode;
				if (node != null) 
				{
					Project project = node.Project;
					if (project != null) 
					{
						using (PreviewExpressionDialog dialog = new PreviewExpressionDialog(project, Expression, node))
						{
							dialog.ShowDialog();
						}
					}
				}
			}
		}

		private void ExpressionControl_Load(object sender, System.EventArgs e)
		{
			ToolTip tip = new ToolTip();
			tip.SetToolTip(pictureEye, "Preview the result of this expression during merge.");
		}

		private void editor_Resize(object sender, System.EventArgs e)
		{
			// Keeps the control exactly as tall as the editor. The comparison skips setting Height
			// when it already matches.
			if (Height != editor.Height) 
			{
				Height = editor.Height;
			}
		}

		private void editor_ExpressionChanged(object sender, System.EventArgs e)
		{
			FireExpressionChanged();
		}

		/// <summary>
		/// Returns true when nobody listens or when Cancel is not set. All listeners share one args
		/// object, so whatever Cancel holds after the last listener decides.
		/// </summary>
		private bool FireBeforePreview()
		{
			if (BeforePreview != null)
			{
				CancelEventArgs args = new CancelEventArgs();
				BeforePreview(this, args);
				return !args.Cancel;
			}
			return true;
		}

		private void FireExpressionChanged() 
		{
			if (ExpressionChanged != null) 
			{
				ExpressionChanged(this, new EventArgs());
			}
		}
	}
}
