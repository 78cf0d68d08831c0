// Plays the ASP.NET host for the web export: an HttpListener on 127.0.0.1 and, per request, an
// HttpWorkerRequest over the listener's response, so HttpContext.Current is set while the project
// merges and its WebExporter writes the PDF into the response.
// Run: mono WebHost.exe project.xml [port], then open http://127.0.0.1:8080/ in a browser.
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.Examples
{
	class ListenerWorkerRequest : SimpleWorkerRequest
	{
		readonly HttpListenerResponse response;

		public ListenerWorkerRequest(HttpListenerContext context)
			: base("/", Directory.GetCurrentDirectory(), context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
		{
			response = context.Response;
		}

		public override void SendStatus(int code, string description) { response.StatusCode = code; }
		public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
		public override void SendResponseFromMemory(byte[] data, int length) { response.OutputStream.Write(data, 0, length); }

		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (name == "Content-Type")
				response.ContentType = value;
			else if (name != "Content-Length")
				response.AddHeader(name, value);
		}
	}

	static class WebHost
	{
		static void Main(string[] args)
		{
			string project = Path.GetFullPath(args[0]);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8080") + "/");
			listener.Start();
			Console.WriteLine("Serving {0} at {1}", project, string.Join(" ", listener.Prefixes));
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Project merge = Project.Load(project);
				HttpContext.Current = new HttpContext(new ListenerWorkerRequest(context));
				merge.Message += (s, e) => Console.WriteLine("{0}: {1}", e.Message.Severity, e.Message.Text);
				merge.Merge();
				HttpContext.Current.Response.Flush();
				HttpContext.Current = null;
				context.Response.Close();
			}
		}
	}
}
