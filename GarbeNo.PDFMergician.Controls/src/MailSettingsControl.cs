/*
 * A settings page for mail export, with eight labelled expression editors stacked for the server,
 * sender, recipients, copy lists, subject, attachment name and body. The refresh override copies
 * the eight expressions of the current Exporter into the editors when that exporter is a
 * MailExporter. Any other exporter leaves the editors as they were. Only the body editor is
 * multiline and anchored to the bottom, so it takes up any extra height.
 */
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Edits the server, addresses, subject, attachment name and body of a MailExporter.
	/// </summary>
	public class MailSettingsControl : ExporterSettingsControl
	{
		private System.Windows.Forms.Label smtpServerLabel;
		private ExpressionControl smtpServer;
		private System.Windows.Forms.Label fromAddressLabel;
		private ExpressionControl fromAddress;
		private System.Windows.Forms.Label toAddressLabel;
		private ExpressionControl toAddress;
		private System.Windows.Forms.Label ccLabel;
		private ExpressionControl cc;
		private System.Windows.Forms.Label bccLabel;
		private ExpressionControl bcc;
		private System.Windows.Forms.Label subjectLabel;
		private ExpressionControl subject;
		private System.Windows.Forms.Label attachmentLabel;
		private ExpressionControl attachment;
		private System.Windows.Forms.Label bodyLabel;
		private ExpressionControl body;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MailSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void refresh()
		{
			// The as cast yields null for any other exporter type, so the editors are then left
			// unchanged rather than cleared.
			MailExporter mailExporter = Exporter as MailExporter;
			if(mailExporter != null)
			{
				smtpServer.Expression = mailExporter.SmtpServer;
				fromAddress.Expression = mailExporter.From;
				toAddress.Expression = mailExporter.To;
				cc.Expression = mailExporter.Cc;
				bcc.Expression = mailExporter.Bcc;
				subject.Expression = mailExporter.Subject;
				attachment.Expression = mailExporter.Attachment;
				body.Expression = mailExporter.Body;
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
			this.smtpServerLabel = new System.Windows.Forms.Label();
			this.smtpServer = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.fromAddressLabel = new System.Windows.Forms.Label();
			this.fromAddress = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.toAddressLabel = new System.Windows.Forms.Label();
			this.toAddress = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.ccLabel = new System.Windows.Forms.Label();
			this.cc = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.bccLabel = new System.Windows.Forms.Label();
			this.bcc = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.subjectLabel = new System.Windows.Forms.Label();
			this.subject = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.attachmentLabel = new System.Windows.Forms.Label();
			this.attachment = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.bodyLabel = new System.Windows.Forms.Label();
			this.body = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.SuspendLayout();
			// 
			// smtpServerLabel
			// 
			this.smtpServerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.smtpServerLabel.Location = new System.Drawing.Point(8, 8);
			this.smtpServerLabel.Name = "smtpServerLabel";
			this.smtpServerLabel.Size = new System.Drawing.Size(286, 16);
			this.smtpServerLabel.TabIndex = 0;
			this.smtpServerLabel.Text = "SMTP server";
			// 
			// smtpServer
			// 
			this.smtpServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.smtpServer.Expression = null;
			this.smtpServer.Location = new System.Drawing.Point(8, 24);
			this.smtpServer.Name = "smtpServer";
			this.smtpServer.Size = new System.Drawing.Size(286, 22);
			this.smtpServer.TabIndex = 1;
			// 
			// fromAddressLabel
			// 
			this.fromAddressLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.fromAddressLabel.Location = new System.Drawing.Point(8, 56);
			this.fromAddressLabel.Name = "fromAddressLabel";
			this.fromAddressLabel.Size = new System.Drawing.Size(286, 16);
			this.fromAddressLabel.TabIndex = 2;
			this.fromAddressLabel.Text = "From";
			// 
			// fromAddress
			// 
			this.fromAddress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.fromAddress.Expression = null;
			this.fromAddress.Location = new System.Drawing.Point(8, 72);
			this.fromAddress.Name = "fromAddress";
			this.fromAddress.Size = new System.Drawing.Size(286, 22);
			this.fromAddress.TabIndex = 3;
			// 
			// toAddressLabel
			// 
			this.toAddressLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.toAddressLabel.Location = new System.Drawing.Point(8, 104);
			this.toAddressLabel.Name = "toAddressLabel";
			this.toAddressLabel.Size = new System.Drawing.Size(286, 16);
			this.toAddressLabel.TabIndex = 4;
			this.toAddressLabel.Text = "To";
			// 
			// toAddress
			// 
			this.toAddress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.toAddress.Expression = null;
			this.toAddress.Location = new System.Drawing.Point(8, 120);
			this.toAddress.Name = "toAddress";
			this.toAddress.Size = new System.Drawing.Size(286, 22);
			this.toAddress.TabIndex = 5;
			// 
			// ccLabel
			// 
			this.ccLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ccLabel.Location = new System.Drawing.Point(8, 152);
			this.ccLabel.Name = "ccLabel";
			this.ccLabel.Size = new System.Drawing.Size(286, 16);
			this.ccLabel.TabIndex = 6;
			this.ccLabel.Text = "Cc";
			// 
			// cc
			// 
			this.cc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.cc.Expression = null;
			this.cc.Location = new System.Drawing.Point(8, 168);
			this.cc.Name = "cc";
			this.cc.Size = new System.Drawing.Size(286, 22);
			this.cc.TabIndex = 7;
			// 
			// bccLabel
			// 
			this.bccLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.bccLabel.Location = new System.Drawing.Point(8, 200);
			this.bccLabel.Name = "bccLabel";
			this.bccLabel.Size = new System.Drawing.Size(286, 16);
			this.bccLabel.TabIndex = 8;
			this.bccLabel.Text = "Bcc";
			// 
			// bcc
			// 
			this.bcc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.bcc.Expression = null;
			this.bcc.Location = new System.Drawing.Point(8, 216);
			this.bcc.Name = "bcc";
			this.bcc.Size = new System.Drawing.Size(286, 22);
			this.bcc.TabIndex = 9;
			// 
			// subjectLabel
			// 
			this.subjectLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.subjectLabel.Location = new System.Drawing.Point(8, 248);
			this.subjectLabel.Name = "subjectLabel";
			this.subjectLabel.Size = new System.Drawing.Size(286, 16);
			this.subjectLabel.TabIndex = 10;
			this.subjectLabel.Text = "Subject";
			// 
			// subject
			// 
			this.subject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.subject.Expression = null;
			this.subject.Location = new System.Drawing.Point(8, 264);
			this.subject.Name = "subject";
			this.subject.Size = new System.Drawing.Size(286, 22);
			this.subject.TabIndex = 11;
			// 
			// attachmentLabel
			// 
			this.attachmentLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.attachmentLabel.Location = new System.Drawing.Point(8, 296);
			this.attachmentLabel.Name = "attachmentLabel";
			this.attachmentLabel.Size = new System.Drawing.Size(286, 16);
			this.attachmentLabel.TabIndex = 12;
			this.attachmentLabel.Text = "Attachment file name";
			// 
			// attachment
			// 
			this.attachment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.attachment.Expression = null;
			this.attachment.Location = new System.Drawing.Point(8, 312);
			this.attachment.Name = "attachment";
			this.attachment.Size = new System.Drawing.Size(286, 22);
			this.attachment.TabIndex = 13;
			// 
			// bodyLabel
			// 
			this.bodyLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.bodyLabel.Location = new System.Drawing.Point(8, 344);
			this.bodyLabel.Name = "bodyLabel";
			this.bodyLabel.Size = new System.Drawing.Size(286, 16);
			this.bodyLabel.TabIndex = 14;
			this.bodyLabel.Text = "Body";
			// 
			// body
			// 
			this.body.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.body.Expression = null;
			this.body.Location = new System.Drawing.Point(8, 360);
			this.body.Multiline = true;
			this.body.Name = "body";
			this.body.Size = new System.Drawing.Size(286, 199);
			this.body.TabIndex = 15;
			// 
			// MailSettingsControl
			// 
			this.Controls.Add(this.body);
			this.Controls.Add(this.bodyLabel);
			this.Controls.Add(this.attachment);
			this.Controls.Add(this.attachmentLabel);
			this.Controls.Add(this.subject);
			this.Controls.Add(this.subjectLabel);
			this.Controls.Add(this.bcc);
			this.Controls.Add(this.bccLabel);
			this.Controls.Add(this.cc);
			this.Controls.Add(this.ccLabel);
			this.Controls.Add(this.toAddress);
			this.Controls.Add(this.toAddressLabel);
			this.Controls.Add(this.fromAddress);
			this.Controls.Add(this.fromAddressLabel);
			this.Controls.Add(this.smtpServer);
			this.Controls.Add(this.smtpServerLabel);
			this.Description = "Email as attachment";
			this.Title = "Mail settings";
			this.Name = "MailSettingsControl";
			this.Size = new System.Drawing.Size(302, 591);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
