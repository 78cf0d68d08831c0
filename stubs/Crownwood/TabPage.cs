// Stand-in for Crownwood.DotNetMagic's TabPage, on the WinForms TabPage, with only the members that
// PageFieldWorkingArea calls.
using System.Drawing;

namespace Crownwood.DotNetMagic.Controls
{
	public class TabPage : System.Windows.Forms.TabPage
	{
		/// <summary>
		/// These six colours are only stored here, while DotNetMagic paints its tabs with them.
		/// </summary>
		public Color InactiveBackColor { get; set; }

		public Color InactiveTextBackColor { get; set; }

		public Color InactiveTextColor { get; set; }

		public Color SelectBackColor { get; set; }

		public Color SelectTextBackColor { get; set; }

		public Color SelectTextColor { get; set; }

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public string ToolTip
		{
			get { return ToolTipText; }
			set { ToolTipText = value; }
		}

		public bool Selected
		{
			get { return Parent is TabControl && ((TabControl)Parent).SelectedTab == this; }
			set
			{
				if (value && Parent is TabControl)
					((TabControl)Parent).SelectedTab = this;
			}
		}
	}
}
