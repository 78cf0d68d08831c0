/*
 * Declares the handler signature that takes a sender and a MessageEventArgs.
 */
namespace GarbeNo.PDFMergician.Controls
{
	public delegate void MessageEventHandler(object sender, MessageEventArgs args);
}
