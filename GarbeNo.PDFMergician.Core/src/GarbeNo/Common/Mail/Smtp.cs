/*
 * Converts a System.Web.Mail message into a System.Net.Mail message, copying the sender,
 * recipients, subject, body, body format and attachments. It then sends it through a client built
 * from SmtpServer. Any failure along the way surfaces as SmtpException.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Web.Mail;

namespace GarbeNo.Common.Mail
{
	/// <summary>
	/// Sends a System.Web.Mail message through System.Net.Mail to SmtpServer ("host" or "host:port").
	/// </summary>
	public class Smtp
	{
		string smtpServer;
		public string SmtpServer
		{
			get { return smtpServer; }
			set { smtpServer = value; }
		}

		public void SendEmail(System.Web.Mail.MailMessage message)
		{
			try
			{
				using (System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage())
				{
					mail.From = new MailAddress(message.From);
					addAddresses(mail.To, message.To);
					addAddresses(mail.CC, message.Cc);
					addAddresses(mail.Bcc, message.Bcc);
					mail.Subject = message.Subject;
					mail.Body = message.Body;
					mail.IsBodyHtml = message.BodyFormat == MailFormat.Html;
					foreach (MailAttachment attachment in message.Attachments)
					{
						// Read into memory: Mono's MailMessage.Dispose leaves an attachment's file open.
						mail.Attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(attachment.Filename)), Path.GetFileName(attachment.Filename)));
					}
					// "host:2525" gives port 2525 and a bare "host" gives 25; a port that is not a
					// number throws and is wrapped below.
					string[] server = smtpServer.Split(':');
					using (SmtpClient client = new SmtpClient(server[0], server.Length > 1 ? int.Parse(server[1]) : 25))
					{
						client.Send(mail);
					}
				}
			}
			catch (Exception e)
			{
				// Uses the innermost message as the text and keeps the original exception as the
				// inner one.
				throw new SmtpException(e.GetBaseException().Message, e);
			}
		}

		// System.Web.Mail separates addresses with semicolons, System.Net.Mail with commas.
		static void addAddresses(MailAddressCollection addresses, string list)
		{
			// Null, empty and whitespace-only lists add nothing; e.g. "a;b" is added as "a,b".
			if (list != null && list.Trim().Length > 0)
			{
				addresses.Add(list.Replace(';', ','));
			}
		}
	}

	public class SmtpException : ApplicationException
	{
		public SmtpException(string message, Exception inner) : base(message, inner) {}
	}
}
