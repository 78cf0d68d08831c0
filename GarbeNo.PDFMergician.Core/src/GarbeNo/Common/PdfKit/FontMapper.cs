using TallComponents.PDF;

namespace GarbeNo.Common.PdfKit
{
	/// <summary>
	/// Maps a font name to a standard PDF font: the family (Helvetica or Arial, Times, else Courier)
	/// and the style words Bold and Italic or Oblique in the name.
	/// </summary>
	public static class FontMapper
	{
		static readonly Font[] fonts = {
			Font.Courier, Font.CourierBold, Font.CourierItalic, Font.CourierBoldItalic,
			Font.Helvetica, Font.HelveticaBold, Font.HelveticaItalic, Font.HelveticaBoldItalic,
			Font.TimesRoman, Font.TimesBold, Font.TimesItalic, Font.TimesBoldItalic };

		public static Font GetFont(string name)
		{
			string n = name == null ? "" : name.ToLower();
			int family = n.Contains("helvetica") || n.Contains("arial") ? 4 : n.Contains("times") ? 8 : 0;
			int style = (n.Contains("bold") ? 1 : 0) + (n.Contains("italic") || n.Contains("oblique") ? 2 : 0);
			return fonts[family + style];
		}
	}
}
