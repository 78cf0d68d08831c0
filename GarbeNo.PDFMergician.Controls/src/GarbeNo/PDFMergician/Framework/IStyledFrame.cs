using System;

namespace GarbeNo.PDFMergician.Framework
{
	/// <summary>
	/// A main window whose visual style the panels inside it follow.
	/// </summary>
	public interface IStyledFrame
	{
		Crownwood.DotNetMagic.Common.VisualStyle Style { get; }

		event EventHandler StyleChanged;
	}
}
