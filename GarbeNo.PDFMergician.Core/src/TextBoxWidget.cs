/*
 * Designer widget type for text box fields; it adds nothing to Widget itself.
 */
namespace GarbeNo.PDFMergician.Core
{
	public class TextBoxWidget : Widget
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public TextBoxWidget()
		{
		}
	}
}
