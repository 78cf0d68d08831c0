/*
 * Acts as a print controller that renders each page into an in-memory bitmap instead of a device.
 * At the end of the job it packs all bitmaps into one temporary PDF with iTextSharp and submits
 * that file to CUPS through libcups. OnStartPrint resets the page list, OnStartPage adds one
 * bitmap per page, and OnEndPrint consumes them, so the calls must come in that order.
 * RecipientName and RecipientNumber are read only in OnEndPrint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using iTextSharp.text.pdf;

namespace GarbeNo.Common.Win32
{
	/// <summary>
	/// Hands the printed pages to the named fax printer (here a CUPS queue) as one job with the
	/// recipient on it: the job title names the recipient and the option "phone" holds the number.
	/// The pages are drawn at fax resolution and sent as a PDF.
	/// </summary>
	public class FaxPrintController : PrintController
	{
		/// <summary>
		/// Pixels per inch of each page bitmap.
		/// </summary>
		const int DPI = 200;
		string printer;
		string recipientName;
		string recipientNumber;
		ArrayList pages = new ArrayList();

		public FaxPrintController(string printer)
		{
			this.printer = printer;
		}

		public string RecipientName
		{
			get { return recipientName; }
			set { recipientName = value; }
		}

		public string RecipientNumber
		{
			get { return recipientNumber; }
			set { recipientNumber = value; }
		}

		public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
		{
			// The printer is selected only if it is installed under exactly this name; otherwise
			// the document's current printer is kept and later receives the job.
			foreach (string installed in PrinterSettings.InstalledPrinters)
			{
				if (installed == printer)
				{
					document.PrinterSettings.PrinterName = printer;
				}
			}
			pages.Clear();
			base.OnStartPrint(document, e);
		}

		/// <summary>Each page is a bitmap; the caller draws in 1/100 inch as on a printer.</summary>
		public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
		{
			PaperSize size = e.PageSettings.PaperSize;
			// Paper sizes come in hundredths of an inch: a letter page of 850 by 1100 becomes a
			// 1700 by 2200 pixel bitmap, and the 2x scale lets callers keep drawing in hundredths.
			Bitmap page = new Bitmap(size.Width * DPI / 100, size.Height * DPI / 100);
			pages.Add(page);
			Graphics graphics = Graphics.FromImage(page);
			graphics.Clear(Color.White);
			graphics.ScaleTransform(DPI / 100f, DPI / 100f);
			return graphics;
		}

		public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
		{
			e.Graphics.Dispose();
		}

		public override void OnEndPrint(PrintDocument document, PrintEventArgs e)
		{
			string file = Path.GetTempFileName();
			try
			{
				using (FileStream stream = new FileStream(file, FileMode.Create))
				{
					iTextSharp.text.Document pdf = new iTextSharp.text.Document();
					PdfWriter writer = PdfWriter.GetInstance(pdf, stream);
					foreach (Bitmap page in pages)
					{
						MemoryStream png = new MemoryStream();
						page.Save(png, ImageFormat.Png);
						// Converts pixels back to points at 72 per inch: 1700 by 2200 pixels gives
						// a 612 by 792 point page.
						float width = page.Width * 72f / DPI, height = page.Height * 72f / DPI;
						// The size must be set before Open or NewPage, because it applies to the
						// page those calls start.
						pdf.SetPageSize(new iTextSharp.text.Rectangle(width, height));
						if (pdf.IsOpen())
						{
							pdf.NewPage();
						}
						else
						{
							pdf.Open();
						}
						// The matrix stretches the image over the full page from the origin.
						writer.DirectContent.AddImage(iTextSharp.text.Image.GetInstance(png.ToArray()), width, 0, 0, height, 0, 0);
						page.Dispose();
					}
					pdf.Close();
				}
				IntPtr options = IntPtr.Zero;
				int count = cupsAddOption("copies", document.PrinterSettings.Copies.ToString(), 0, ref options);
				count = cupsAddOption("phone", recipientNumber, count, ref options);
				int job = cupsPrintFile(document.PrinterSettings.PrinterName, file, string.Format("Fax to {0} {1}", recipientName, recipientNumber), count, options);
				cupsFreeOptions(count, options);
				// cupsPrintFile returns job id 0 when submission fails; the temp file is deleted
				// either way, and the base OnEndPrint runs only on success.
				if (job == 0)
				{
					throw new InvalidOperationException(Marshal.PtrToStringAnsi(cupsLastErrorString()));
				}
			}
			finally
			{
				File.Delete(file);
			}
			base.OnEndPrint(document, e);
		}

		[DllImport("libcups")]
		static extern int cupsAddOption(string name, string value, int count, ref IntPtr options);

		[DllImport("libcups")]
		static extern void cupsFreeOptions(int count, IntPtr options);

		[DllImport("libcups")]
		static extern int cupsPrintFile(string printer, string file, string title, int count, IntPtr options);

		[DllImport("libcups")]
		static extern IntPtr cupsLastErrorString();
	}
}
