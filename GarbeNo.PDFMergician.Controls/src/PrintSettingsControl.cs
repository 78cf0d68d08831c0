using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// This binds the panel to PrintExporter through ExporterDescriptor. All of its behaviour is
	/// inherited.
	/// </summary>
	[ExporterDescriptor (typeof (PrintExporter))]
	public class PrintSettingsControl : GarbeNo.PDFMergician.Controls.PrintingSettingsControl
	{		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The base constructor builds the controls first. This InitializeComponent then only
		/// overrides Name, Title and Description.
		/// </summary>
		public PrintSettingsControl() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Description = "Send to printer";
			this.Name = "PrintSettingsControl";
			this.Title = "Print settings";
		}
		#endregion
	}
}
