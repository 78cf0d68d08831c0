namespace GarbeNo.PDFMergician.Core
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Web;
	using System.Xml.Serialization;
	using GarbeNo.PDFMergician.Expressions;
	using TallComponents.PDF;

	/// <summary>
	/// Sends the PDF as an HTTP response when running under ASP.NET, otherwise, if
	/// OpenReaderOutsideWebServer is set, writes a temporary file and opens it with the shell's
	/// default handler.
	/// </summary>
	public class WebExporter : Exporter
	{
		ComplexTextExpression file = null;
		bool openInBrowser = true;
		bool openReaderOutsideWebServer = true;
		MemoryStream memoryStream = new MemoryStream();

		public WebExporter()
		{
		}

		public override bool Export(OutputDocument resolver, Document document)
		{
			string fileName = evaluate(file, resolver, true, "file");
			// Forces a .pdf extension on the evaluated name whatever extension was typed.
			fileName = Path.ChangeExtension(fileName,".pdf");
			if (HttpContext.Current != null)
			{
				HttpResponse response = HttpContext.Current.Response;
				response.ContentType = "application/pdf";
				// The file name is quoted, so spaces, commas and semicolons stay part of it.
				response.AddHeader("Content-Disposition", String.Format("{0}; filename=\"{1}\"", openInBrowser ? "inline" : "attachment", fileName));
				response.Expires = 0;
				// Written straight to the response stream; nothing here flushes or ends the
				// response.
				document.Write(new BinaryWriter(response.OutputStream));

				resolver.Log(Severity.Diagnostics, string.Format("Successfully sent document '{0}' to the browser", resolver.Name));
			}
			else if (openReaderOutsideWebServer)
			{
				// We are going to launch a new process, we need to write the file
				// first.
				string fileNameAsWritten = "~" + DateTime.Now.Ticks + ".pdf";
				
				FileStream fileStream = null;

				try
				{
					fileStream = new FileStream(fileNameAsWritten, FileMode.Create, FileAccess.Write);

					// The shared buffer is truncated before reuse; GetBuffer may be larger than
					// the content, so only Length bytes are copied.
					memoryStream.SetLength(0);
					document.Write(new BinaryWriter(memoryStream));
					fileStream.Write(memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
					fileStream.Close();

					resolver.Log(Severity.Diagnostics, string.Format("Successfully wrote document '{0}' to '{1}'", resolver.Name, fileNameAsWritten));

					Process defaultProcess = new Process();
					// Mono's shell execute does not hand a document to the desktop's handler, so xdg-open is named.
					defaultProcess.StartInfo.FileName = "xdg-open";
					defaultProcess.StartInfo.Arguments = fileNameAsWritten;
					defaultProcess.StartInfo.Verb = "open";
					defaultProcess.Start();
					// Blocks until the opened viewer exits, so the finally block deletes the file
					// only after it has been viewed.
					defaultProcess.WaitForExit();
				}
				finally
				{
					if (fileStream != null)
					{
						fileStream.Close();
					}
					if (System.IO.File.Exists(fileNameAsWritten))
					{
						System.IO.File.Delete(fileNameAsWritten);
					}
				}
			}
		
			// Always reports success; failures surface only as exceptions.
			return true;
		}

		public ComplexTextExpression File
		{
			get
			{
				return file;
			}
			set 
			{
				file = value;
			}
		}

		public bool OpenInBrowser
		{
			get
			{
				return openInBrowser;
			}
			set
			{
				openInBrowser = value;
				setDirty();
			}
		}

		public bool OpenReaderOutsideWebServer
		{
			get
			{
				return openReaderOutsideWebServer;
			}
			set
			{
				openReaderOutsideWebServer = value;
				setDirty();
			}
		}

		internal override Expression[] getExpressions()
		{
			// Workaround for older save projects
			if (file == null)
			{
				// A missing file expression is created on demand so older projects still return
				// one expression.
				file = new ComplexTextExpression(outputDocument);
			}
			return new Expression[]{file};
		}
	}
}
