/*
 * Logs whether printing succeeded, naming the document and printer; the printing itself happens in
 * PrintingExporter.
 */
namespace GarbeNo.PDFMergician.Core
{
	public class PrintExporter : PrintingExporter
	{
		protected override void ReportSuccess(OutputDocument resolver, bool success, string printer)
		{
			if(success)
			{
				resolver.Log(Severity.Diagnostics, string.Format("Successfully printed document '{0}' to '{1}'", resolver.Name, printer));
			}
			else
			{
				resolver.Log(Severity.Error, string.Format("Failed to print document '{0}' to '{1}'", resolver.Name, printer));
			}
		}
	}
}
