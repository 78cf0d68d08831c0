/*
 * Base for the type pickers: subclasses call fireTypeChanged, which raises TypeChanged with the
 * control as sender when anyone is subscribed.
 */
using System;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	public class SelectTypeControl : System.Windows.Forms.UserControl
	{
		public SelectTypeControl()
		{
		}

		public event TypeChangedEventHandler	TypeChanged;
		protected void	fireTypeChanged(Type type)
		{
			if (TypeChanged != null)
			{
				TypeChanged(this, new TypeChangedEventArgs(type));
			}
		}
	}
}
