/*
 * Pairs a settable ImageList, null until assigned, with a ReferenceItemList created once in the
 * constructor and exposed without a setter.
 */
using System.Windows.Forms;
namespace GarbeNo.PDFMergician.Expressions.UI
{
	public class ReferenceList
	{
		ImageList imageList;
		ReferenceItemList referenceItems;

        public ReferenceList()
		{
			referenceItems = new ReferenceItemList();
		}

		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		public ReferenceItemList ReferenceItems
		{
			get { return referenceItems; }
		}
	}
}
