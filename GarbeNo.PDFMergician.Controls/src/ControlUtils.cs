using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	public class ControlUtils
	{
		/// <summary>
		/// Makes control the only child of container; nothing changes when it already is.
		/// </summary>
		public static void ReplaceControl(Control container, Control control)
		{
			if (container.Controls.Count == 1 && container.Controls[0] == control)
			{
				return;
			}
			container.SuspendLayout();
			container.Controls.Clear();
			container.Controls.Add(control);
			container.ResumeLayout();
		}
	}
}
