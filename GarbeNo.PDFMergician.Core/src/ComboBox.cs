/*
 * Adapts the options field to drop-down list form fields by supplying the source field's option
 * collection, while OptionsField handles binding, validation and merging.
 */
using TallComponents.PDF.Shapes.Fields;
using GarbeNo.PDFMergician.Expressions;
using TallComponents.PDF.Forms;

namespace GarbeNo.PDFMergician.Core
{
    [KitFieldType(typeof(DropDownListField))]
    public class ComboBox : OptionsField
    {
        public ComboBox()
        {
        }

        public ComboBox(string name)
        {
            Name = name;
        }

        protected override OptionCollection GetOptions(TallComponents.PDF.Forms.Field field)
        {
            // The cast throws InvalidCastException when the source field is not a drop-down list.
            return ((DropDownListField)field).Options;
        }
    }
}
