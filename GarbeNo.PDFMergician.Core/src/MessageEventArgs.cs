/*
 * Event data that wraps one Message; it can only be created inside the assembly through its
 * internal constructor.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public class MessageEventArgs : EventArgs
	{
		Message message;

		internal MessageEventArgs(Message message)
		{
			this.message = message;
		}

		public Message Message
		{
			get
			{
				return message;
			}
		}
	}
}
