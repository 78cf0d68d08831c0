// Stand-in for Crownwood.DotNetMagic's TabControl (and its style enum), on the WinForms TabControl, with
// only the members that PageFieldWorkingArea calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	public enum VisualStyle { Plain }
}

namespace Crownwood.DotNetMagic.Controls
{
	public enum VisualAppearance { MultiBox }

	public enum HideTabsModes { ShowTabs, HideAlways }

	public delegate void SelectTabHandler(TabControl sender, TabPage oldPage, TabPage newPage);

	public class TabControl : System.Windows.Forms.TabControl
	{
		private TabPage selected;
		private HideTabsModes hideTabsMode;

		public event SelectTabHandler SelectionChanged;

		/// <summary>
		/// This stub only stores AllowDragReorder, Appearance, OfficeDockSides, ShowDropSelect and
		/// Style, and none of them changes how the WinForms control draws or behaves; DotNetMagic's
		/// tabs react to them.
		/// </summary>
		public bool AllowDragReorder { get; set; }

		public new VisualAppearance Appearance { get; set; }

		public bool OfficeDockSides { get; set; }

		public bool ShowDropSelect { get; set; }

		public bool TextTips
		{
			get { return ShowToolTips; }
			set { ShowToolTips = value; }
		}

		/// <summary>HideAlways hides the tab strip: the selected page fills the control.</summary>
		public HideTabsModes HideTabsMode
		{
			get { return hideTabsMode; }
			set
			{
				hideTabsMode = value;
				foreach (Control page in Controls)
					page.SetBounds(0, 0, 0, 0, BoundsSpecified.None);
				Invalidate();
			}
		}

		public VisualStyle Style { get; set; }

		public override Rectangle DisplayRectangle
		{
			get { return hideTabsMode == HideTabsModes.HideAlways ? ClientRectangle : base.DisplayRectangle; }
		}

		protected override void OnDeselected(TabControlEventArgs e)
		{
			selected = e.TabPage as TabPage;
			base.OnDeselected(e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			TabPage old = selected;
			selected = null;
			if (SelectionChanged != null)
				SelectionChanged(this, old, SelectedTab as TabPage);
		}
	}
}
