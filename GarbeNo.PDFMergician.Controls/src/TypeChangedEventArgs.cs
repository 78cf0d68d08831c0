/*
 * Event handler and arguments that carry a Type to subscribers; the Type is fixed at construction.
 */
using System;

namespace GarbeNo.PDFMergician.Controls
{
	public delegate void TypeChangedEventHandler(object sender, TypeChangedEventArgs args);

	public class TypeChangedEventArgs : EventArgs
	{
		private readonly Type type;

		public TypeChangedEventArgs(Type type)
		{
			this.type = type;
		}

		public Type Type
		{
			get { return type; }
		}
	}
}
