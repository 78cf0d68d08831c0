/*
 * Designer widget type for signature fields; it adds nothing to Widget itself.
 */
using TallComponents.PDF.Forms;

namespace GarbeNo.PDFMergician.Core
{
	public class SignatureWidget : Widget
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SignatureWidget()
		{
		}
	}
}
