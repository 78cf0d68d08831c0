/*
 * Defines the event a binding-method picker raises when the user picks a method, and the base
 * control that raises it; the args object only carries the chosen BindingMethod.
 */
using System;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public delegate void BindingMethodChangedEventHandler(object sender, BindingMethodChangedEventArgs args);

	public class BindingMethodChangedEventArgs : EventArgs
	{
		private readonly BindingMethod bindingMethod;

		public BindingMethodChangedEventArgs(BindingMethod bindingMethod)
		{
			this.bindingMethod = bindingMethod;
		}

		public BindingMethod BindingMethod
		{
			get { return bindingMethod; }
		}
	}

	/// <summary>
	/// Base of the pickers for a field's binding method; subclasses report the user's choice
	/// through fireBindingMethodChanged.
	/// </summary>
	public class SelectBindingMethodControl : System.Windows.Forms.UserControl
	{
		public event BindingMethodChangedEventHandler BindingMethodChanged;

		protected void fireBindingMethodChanged(BindingMethod bindingMethod)
		{
			// Without subscribers the call does nothing; otherwise the control itself is the
			// sender.
			if (BindingMethodChanged != null)
			{
				BindingMethodChanged(this, new BindingMethodChangedEventArgs(bindingMethod));
			}
		}
	}
}
