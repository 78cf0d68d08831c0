using System;

using TallComponents.PDF.Forms;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for ListBox.
	/// </summary>
	[KitFieldType(typeof(ListBoxField))]
	public class ListBox : Field
	{
		public ListBox()
		{
		}

		public ListBox(string name):base()
		{
			Name = name;
		}

		/// <summary>
		/// Applies a link between this merge node and the source document.
		/// </summary>
		protected override void MergeField()
		{
			//
			// Link the field name to a field in the source document.
			//
			TallComponents.PDF.Forms.Field targetField = getTargetField(Name);
			if (null == targetField)
			{
				Log(Severity.Error, "Failed to link field '" + Name + "' to a PDF field in the source document.");   
				return;
			}
            
			// Link the field value to the target field
			try
			{
				ApplyFlatten(targetField);
			}
			catch (Exception e)
			{
				Log(e);                
			}
		}
	}
}
