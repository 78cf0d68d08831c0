namespace GarbeNo.PDFMergician.Controls.TextBoxField
{
	/// <summary>
	/// Binds a push button to the expression that gives its caption.
	/// </summary>
	public class PushButtonSettingsControl : TextBoxSettingsControl
	{
		public PushButtonSettingsControl()
		{
			this.label1.Text = "Specify an expression for the caption of this button";
			this.expression.Multiline = false;
			this.expression.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.expression.Height = 22;
			this.Size = new System.Drawing.Size(334, 55);
		}
	}
}
