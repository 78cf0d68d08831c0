/*
 * Event data carrying a single Field, passed to handlers of the FieldEventHandler delegate.
 */
using System;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public delegate void FieldEventHandler(object sender, FieldArgs e);

	public class FieldArgs : EventArgs
	{
		private readonly Field field;

		public FieldArgs(Field field)
		{
			this.field = field;
		}

		public Field Field
		{
			get { return field; }
		}
	}
}
