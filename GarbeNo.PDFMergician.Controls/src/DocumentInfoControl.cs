/*
 * Shows the title, author, subject and keywords expressions of an output document in four
 * expression editors. The write-only OutputDocument property hands each expression to its editor.
 * The class defines no handlers of its own and keeps no reference to the document it was given.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits the title, author, subject and keywords of an OutputDocument.
	/// </summary>
	public class DocumentInfoControl : ExporterSettingsControl
	{
		private System.Windows.Forms.Label titleLabel;
		private ExpressionControl title;
		private System.Windows.Forms.Label authorLabel;
		private ExpressionControl author;
		private System.Windows.Forms.Label subjectLabel;
		private ExpressionControl subject;
		private System.Windows.Forms.Label keywordsLabel;
		private ExpressionControl keywords;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DocumentInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// On null the editors keep their old expressions.
		/// </summary>
		public OutputDocument OutputDocument
		{
			// The property has no getter, so a caller that needs the document again must keep its
			// own reference.
			set
			{
				if(value != null)
				{
					title.Expression = value.Title;
					author.Expression = value.Author;
					subject.Expression = value.Subject;
					keywords.Expression = value.Keywords;
				}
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
			this.titleLabel = new System.Windows.Forms.Label();
			this.title = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.authorLabel = new System.Windows.Forms.Label();
			this.author = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.subjectLabel = new System.Windows.Forms.Label();
			this.subject = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.keywordsLabel = new System.Windows.Forms.Label();
			this.keywords = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.titleLabel.Location = new System.Drawing.Point(8, 8);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(286, 16);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Title";
			// 
			// title
			// 
			this.title.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.title.Expression = null;
			this.title.Location = new System.Drawing.Point(8, 24);
			this.title.Name = "title";
			this.title.Size = new System.Drawing.Size(286, 22);
			this.title.TabIndex = 1;
			// 
			// authorLabel
			// 
			this.authorLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.authorLabel.Location = new System.Drawing.Point(8, 56);
			this.authorLabel.Name = "authorLabel";
			this.authorLabel.Size = new System.Drawing.Size(286, 16);
			this.authorLabel.TabIndex = 2;
			this.authorLabel.Text = "Author";
			// 
			// author
			// 
			this.author.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.author.Expression = null;
			this.author.Location = new System.Drawing.Point(8, 72);
			this.author.Name = "author";
			this.author.Size = new System.Drawing.Size(286, 22);
			this.author.TabIndex = 3;
			// 
			// subjectLabel
			// 
			this.subjectLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.subjectLabel.Location = new System.Drawing.Point(8, 104);
			this.subjectLabel.Name = "subjectLabel";
			this.subjectLabel.Size = new System.Drawing.Size(286, 16);
			this.subjectLabel.TabIndex = 4;
			this.subjectLabel.Text = "Subject";
			// 
			// subject
			// 
			this.subject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.subject.Expression = null;
			this.subject.Location = new System.Drawing.Point(8, 120);
			this.subject.Name = "subject";
			this.subject.Size = new System.Drawing.Size(286, 22);
			this.subject.TabIndex = 5;
			// 
			// keywordsLabel
			// 
			this.keywordsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.keywordsLabel.Location = new System.Drawing.Point(8, 152);
			this.keywordsLabel.Name = "keywordsLabel";
			this.keywordsLabel.Size = new System.Drawing.Size(286, 16);
			this.keywordsLabel.TabIndex = 6;
			this.keywordsLabel.Text = "Keywords";
			// 
			// keywords
			// 
			this.keywords.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.keywords.Expression = null;
			this.keywords.Location = new System.Drawing.Point(8, 168);
			this.keywords.Name = "keywords";
			this.keywords.Size = new System.Drawing.Size(286, 22);
			this.keywords.TabIndex = 7;
			// 
			// DocumentInfoControl
			// 
			this.Controls.Add(this.keywords);
			this.Controls.Add(this.keywordsLabel);
			this.Controls.Add(this.subject);
			this.Controls.Add(this.subjectLabel);
			this.Controls.Add(this.author);
			this.Controls.Add(this.authorLabel);
			this.Controls.Add(this.title);
			this.Controls.Add(this.titleLabel);
			this.Name = "DocumentInfoControl";
			this.Size = new System.Drawing.Size(302, 207);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
