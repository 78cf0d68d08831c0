using GarbeNo.PDFMergician.Expressions;

using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes;
using TallComponents.PDF.Shapes.Fields;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for RadioButton.
	/// </summary>
	[KitFieldType(typeof(RadioButtonField))]
	public class RadioButton : OptionsField
	{
		public RadioButton()
		{ }

		public RadioButton(string name):base()
		{
			Name = name;
		}

		/// <summary>
		/// Gets the option collection associated with <code>field</code>
		/// </summary>
		/// <param name="field">the Kit field to get the option collection from.</param>
		/// <returns>The option collection associated with the field.</returns>
		protected override OptionCollection GetOptions(TallComponents.PDF.Forms.Field field)
		{
			// Assumes the field passed in is a RadioButtonField; any other type makes the cast
			// throw.
			return ((RadioButtonField)field).Options;
		}
	}
}
