// Stands in for the printing part of the TallComponents PDF library (TallComponents.PDF.ReaderControls):
// each page is rendered with Docnet.Core (PDFium) to a bitmap and printed through System.Drawing.Printing.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace TallComponents.PDF.ReaderControls
{
	public class PrintSettings
	{
		public PrinterSettings PrinterSettings;
		public int Copies = 1;
		public PaperSize PaperSize;
		/// <summary>Maps page points onto paper points.</summary>
		public Matrix PrintTransformation;
		public PrintController PrintController;
	}

	public class Document
	{
		// Pages are rendered at 2 pixels a point (144 dpi).
		const double SCALE = 2;
		byte[] data;

		public void Open(Stream stream)
		{
			MemoryStream ms = new MemoryStream();
			stream.CopyTo(ms);
			data = ms.ToArray();
		}

		public void Close()
		{
			data = null;
		}

		public void Print(PrintSettings settings)
		{
			using (IDocReader reader = DocLib.Instance.GetDocReader(data, new PageDimensions(SCALE)))
			using (PrintDocument print = new PrintDocument())
			{
				print.PrinterSettings = settings.PrinterSettings;
				print.PrinterSettings.Copies = (short)settings.Copies;
				if (settings.PaperSize != null)
				{
					print.DefaultPageSettings.PaperSize = settings.PaperSize;
				}
				if (settings.PrintController != null)
				{
					print.PrintController = settings.PrintController;
				}
				int index = 0;
				print.PrintPage += delegate(object sender, PrintPageEventArgs e)
				{
					using (IPageReader page = reader.GetPageReader(index))
					using (Bitmap bitmap = new Bitmap(page.GetPageWidth(), page.GetPageHeight(), PixelFormat.Format32bppRgb))
					{
						byte[] bgra = page.GetImage(new NaiveTransparencyRemover(255, 255, 255), RenderFlags.RenderAnnotations);
						BitmapData bits = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, bitmap.PixelFormat);
						Marshal.Copy(bgra, 0, bits.Scan0, System.Math.Min(bgra.Length, bits.Stride * bitmap.Height));
						bitmap.UnlockBits(bits);
						// The page unit is 1/100 inch; the transformation works in points. Mono keeps one
						// Graphics for all pages, so each page restores its state.
						GraphicsState state = e.Graphics.Save();
						e.Graphics.ScaleTransform(100f / 72, 100f / 72);
						e.Graphics.MultiplyTransform(settings.PrintTransformation);
						e.Graphics.DrawImage(bitmap, 0, 0, (float)(bitmap.Width / SCALE), (float)(bitmap.Height / SCALE));
						e.Graphics.Restore(state);
					}
					e.HasMorePages = ++index < reader.GetPageCount();
				};
				print.Print();
			}
		}
	}
}
