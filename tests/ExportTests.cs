using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;
using iTextSharp.text.pdf;
using Xunit;

namespace GarbeNo.Tests
{
	// The printer host: cupsd, the cups-pdf queue PDF (the default) and a cups-pdf queue FAX. Idempotent.
	public class PrinterHost
	{
		/// <summary>
		/// The folder Printed polls for job output; it may not exist until the first job lands,
		/// which is why every read of it checks Directory.Exists first.
		/// </summary>
		public static readonly string Output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

		/// <summary>
		/// If the scheduler is not running it is started, then lpstat is polled up to 50 times at
		/// 200 ms, about 10 s; the constructor goes on even if it never comes up. Queues are added
		/// only when missing, and PDF is made the default on every run.
		/// </summary>
		public PrinterHost()
		{
			// Run forces LC_ALL=C, so lpstat answers in English and this text match holds on any
			// system locale.
			if (!Run("lpstat", "-r").Contains("scheduler is running"))
			{
				// cupsd puts itself in the background by default, so WaitForExit returns once it
				// has forked; the loop below waits until it answers.
				Process.Start(new ProcessStartInfo("/usr/sbin/cupsd") { UseShellExecute = false }).WaitForExit();
				for (int i = 0; i < 50 && !Run("lpstat", "-r").Contains("scheduler is running"); i++)
					Thread.Sleep(200);
			}
			// lpstat -v prints "device for NAME: uri" for a known queue, so "NAME:" in the output
			// means it exists; lpadmin -E enables the new queue and makes it accept jobs.
			foreach (string queue in new[] { "FAX", "PDF" })
				if (!Run("lpstat", "-v " + queue).Contains(queue + ":"))
					Run("/usr/sbin/lpadmin", "-p " + queue + " -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E");
			Run("/usr/sbin/lpadmin", "-d PDF");
		}

		/// <summary>
		/// Runs a command with the C locale and returns only its standard output; standard error is
		/// redirected so it stays out of the test output, and the exit code is not looked at.
		/// </summary>
		static string Run(string file, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			info.EnvironmentVariables["LC_ALL"] = "C";
			Process p = Process.Start(info);
			// Standard output is read to the end before waiting, so the child cannot block on a
			// full pipe while the test waits for it to exit.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	// Project → OutputDocument "Doc" (the exporter) → Pages of SampleForm.pdf whose Name field says "Jane".
	public class ExportTests : IClassFixture<PrinterHost>, IDisposable
	{
		/// <summary>
		/// Created as the instance is built; Build copies the form here and the disk and viewer
		/// tests write here.
		/// </summary>
		readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ex" + Guid.NewGuid().ToString("N"))).FullName;
		readonly List<Message> log = new List<Message>();
		Project project;
		OutputDocument doc;

		public void Dispose() { Directory.Delete(dir, true); }

		static ComplexTextExpression T(string text) { return new ComplexTextExpression { Text = text }; }

		void Build(Exporter exporter, int pages = 1)
		{
			project = new Project { Name = "Project" };
			// Attached right after the project is made, so every message it raises during Merge
			// lands in log.
			project.Message += (s, e) => log.Add(e.Message);
			doc = new OutputDocument { Name = "Doc" };
			project.Children.Add(doc);
			string form = Path.Combine(dir, "SampleForm.pdf");
			// The sample form is copied out of the samples assembly as a real file, because each
			// Page opens it by path.
			using (Stream s = typeof(SampleProjects).Assembly.GetManifestResourceStream("GarbeNo.Merge.Samples.en.SampleForm.pdf"))
			using (FileStream f = File.Create(form))
				s.CopyTo(f);
			// Each page uses page 0 of the form with its Name field set to "Jane"; pages = 2 gives
			// a two-page document.
			for (int i = 0; i < pages; i++)
			{
				Page page = new Page(form, 0);
				doc.Children.Add(page);
				((TextBox) page.Children["Name"]).Text.Text = "Jane";
			}
			doc.Exporter = exporter;
		}

		/// <summary>
		/// One line per message as "Severity: Text", used as the failure text of assertions.
		/// </summary>
		string Log() { return string.Join("\n", log.Select(m => m.Severity + ": " + m.Text)); }

		// Merges, then waits for the PDF that cups-pdf writes for the job (named after the job title).
		PdfReader Printed(string pattern)
		{
			// Files already in the folder (from earlier tests or runs) are noted so that Except
			// below only considers the new job's output.
			string[] before = Directory.Exists(PrinterHost.Output) ? Directory.GetFiles(PrinterHost.Output) : new string[0];
			project.Merge();
			Assert.False(log.Any(m => m.Severity == Severity.Error), Log());
			// Up to 240 rounds 250 ms apart, about 60 s; the sleep sits in the increment, so the
			// first look is immediate. A file cups-pdf is still writing may not parse yet; the
			// exception is swallowed and the file is tried again next round.
			for (int i = 0; i < 240; i++, Thread.Sleep(250))
				foreach (string file in Directory.Exists(PrinterHost.Output) ? Directory.GetFiles(PrinterHost.Output, pattern).Except(before) : new string[0])
					try { return new PdfReader(file); } catch (Exception) {}
			throw new TimeoutException("No " + pattern + " in " + PrinterHost.Output + "\n" + Log());
		}

		[Fact]
		public void ExportPrintGivesEveryPage()
		{
			// Page width is checked in points: A4 is 210 mm, 210 × 72 / 25.4 ≈ 595.3, so 590 to
			// 600 allows for rounding.
			Build(new PrintExporter { PrinterName = T("PDF"), PaperSize = T("A4"), ScaleToFit = new BooleanExpression { Text = "True" } }, 2);
			PdfReader pdf = Printed("*.pdf");
			Assert.Equal(2, pdf.NumberOfPages);
			Assert.InRange(pdf.GetPageSize(1).Width, 590, 600); // A4
		}

		[Fact]
		public void ExportFaxCarriesRecipient()
		{
			// The file pattern expects the job title to carry recipient name and number, with the
			// space in "Jane Doe" showing up as an underscore.
			Build(new FaxExporter { PrinterName = T("FAX"), RecipientName = T("Jane Doe"), RecipientNumber = T("5550100") });
			Assert.Equal(1, Printed("Fax_to_Jane_Doe_5550100*.pdf").NumberOfPages);
		}

		// A one-message SMTP server on 127.0.0.1 that records the session, or refuses service.
		static Task<string> SmtpServer(bool refuse, out int port)
		{
			// Port 0 lets the system pick a free port, which is read back after Start and handed
			// out to the caller.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint) listener.LocalEndpoint).Port;
			// Accepts exactly one client, then stops listening; the task's result is every line
			// the client sent.
			return Task.Run(() =>
			{
				StringBuilder session = new StringBuilder();
				using (TcpClient client = listener.AcceptTcpClient())
				using (StreamReader r = new StreamReader(client.GetStream()))
				using (StreamWriter w = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
				{
					// Refusing means a 554 greeting and no reading at all, so the connection
					// closes right after it.
					w.WriteLine(refuse ? "554 No service" : "220 test");
					// Each command is recorded and answered 250, QUIT with 221. After DATA the
					// message lines are recorded up to the lone "."; line is then ".", so the
					// reply is 250, which ends the message. The loop ends when the client closes.
					for (string line; !refuse && (line = r.ReadLine()) != null; )
					{
						session.AppendLine(line);
						if (line == "DATA")
						{
							w.WriteLine("354 Go on");
							while ((line = r.ReadLine()) != ".")
								session.AppendLine(line);
						}
						w.WriteLine(line == "QUIT" ? "221 Bye" : "250 OK");
					}
				}
				listener.Stop();
				return session.ToString();
			});
		}

		/// <summary>
		/// Fills every setting, with the server given as host:port so the mail goes to the test
		/// listener's own port.
		/// </summary>
		MailExporter Mail(int port)
		{
			return new MailExporter { SmtpServer = T("127.0.0.1:" + port), From = T("merge@example.org"), To = T("jane@example.org"), Cc = T("cc@example.org"),
				Bcc = T("bcc@example.org"), Subject = T("Your form"), Body = T("Attached."), Attachment = T("form.pdf") };
		}

		[Fact]
		public void ExportMailArrivesWithAttachment()
		{
			int port;
			Task<string> server = SmtpServer(false, out port);
			Build(Mail(port));
			project.Merge();
			// Waits at most 30 s; envelope recipients include Bcc, while subject, body, attachment
			// name and attachment content come from the DATA part.
			Assert.True(server.Wait(30000), Log());
			string session = server.Result;
			foreach (string part in new[] { "RCPT TO:<jane@example.org>", "RCPT TO:<cc@example.org>", "RCPT TO:<bcc@example.org>", "Subject: Your form", "Attached.", "form.pdf", "JVBERi" })
				Assert.Contains(part, session);
		}

		[Fact]
		public void ExportMailRefused()
		{
			int port;
			Task<string> server = SmtpServer(true, out port);
			Build(Mail(port));
			project.Merge();
			// Only lets the server finish; the outcome is judged by the two logged errors below,
			// which name the document and the To address.
			server.Wait(30000);
			Assert.Contains(log, m => m.Severity == Severity.Error && m.Text.StartsWith("Email error"));
			Assert.Contains(log, m => m.Severity == Severity.Error && m.Text == "Failed to mail document 'Doc' to 'jane@example.org'");
		}

		// The ASP.NET host as far as HttpContext needs it: the response's headers and bytes are kept.
		class Worker : SimpleWorkerRequest
		{
			/// <summary>
			/// Header lines the response sends, as "Name: value".
			/// </summary>
			public readonly StringBuilder Headers = new StringBuilder();
			public readonly MemoryStream Body = new MemoryStream();
			/// <summary>
			/// Application path "/", physical folder the current one, page "merge", empty query,
			/// and output thrown away.
			/// </summary>
			public Worker() : base("/", Directory.GetCurrentDirectory(), "merge", "", TextWriter.Null) {}
			public override void SendKnownResponseHeader(int index, string value) { Headers.AppendLine(GetKnownResponseHeaderName(index) + ": " + value); }
			public override void SendUnknownResponseHeader(string name, string value) { Headers.AppendLine(name + ": " + value); }
			public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }
		}

		[Fact]
		public void ExportWebResponseAndViewer()
		{
			WebExporter web = new WebExporter { File = T("form") };
			Build(web);
			Worker worker = new Worker();
			// Setting the current context makes the merge run as inside a web request; Flush
			// pushes the buffered response through Worker. The finally clears it so the merges
			// below run outside.
			HttpContext.Current = new HttpContext(worker);
			try
			{
				project.Merge();
				HttpContext.Current.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
			Assert.Contains("Content-Type: application/pdf", worker.Headers.ToString());
			Assert.Contains("Content-Disposition: inline; filename=\"form.pdf\"", worker.Headers.ToString());
			Assert.Equal(1, new PdfReader(worker.Body.ToArray()).NumberOfPages);

			// Outside ASP.NET xdg-open hands the file to the viewer that BROWSER names; this one keeps a copy.
			string viewed = Path.Combine(dir, "viewed.pdf");
			// The variable is set on this process, so child processes inherit it; setting it to
			// null in the finally removes it again.
			Environment.SetEnvironmentVariable("BROWSER", "cp %s " + viewed);
			try
			{
				project.Merge();
				Assert.Equal(1, new PdfReader(viewed).NumberOfPages);
				// Told not to, it opens no viewer.
				File.Delete(viewed);
				// viewed was deleted just before, so its absence afterwards shows this merge
				// opened no viewer.
				web.OpenReaderOutsideWebServer = false;
				project.Merge();
			}
			finally
			{
				Environment.SetEnvironmentVariable("BROWSER", null);
			}
			Assert.False(File.Exists(viewed));
		}

		[Fact]
		public void ExportMultiOnlyWhereConditionHolds()
		{
			// Two destinations write "True.pdf" and "False.pdf" into dir under conditions "True"
			// and "False"; only the first may appear.
			MultiExporter multi = new MultiExporter();
			Build(multi);
			foreach (string name in new[] { "True", "False" })
				multi.Add(new Destination { Condition = new BooleanExpression { Text = name }, Exporter = new DiskExporter { Folder = T(dir), File = T(name + ".pdf") } });
			project.Merge();
			Assert.True(File.Exists(Path.Combine(dir, "True.pdf")), Log());
			Assert.False(File.Exists(Path.Combine(dir, "False.pdf")));
		}

		[Fact]
		public void ExportRequiredSettingEmpty()
		{
			MailExporter mail = new MailExporter();
			Build(mail);
			// Calling Export directly on an empty mail exporter throws; through a Merge the same
			// gap shows up as a logged error instead.
			Assert.Throws<NotSpecifiedException>(() => mail.Export(doc, null));
		}
	}
}
