namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Default: the panel for a node inside another panel; TopLevel: the panel the main window
	/// shows for the selected node.
	/// </summary>
	public enum NodeControlType
	{
		Default,
		TopLevel
	}
}
