using System.Collections;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Orders controls by their text.
	/// </summary>
	public class ControlComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.Compare(((Control)x).Text, ((Control)y).Text, true);
		}
	}
}
