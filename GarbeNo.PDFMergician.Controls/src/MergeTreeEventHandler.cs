/*
 * Declares the handler signature that takes a sender and a MergeTreeEventArgs.
 */
namespace GarbeNo.PDFMergician.Controls
{
	public delegate void MergeTreeEventHandler(object sender, MergeTreeEventArgs e);
}
