/*
 * Holds one entry's text, image index and description as plain mutable values; the shorter
 * constructors chain to the three-argument one, which fills missing text or description with an
 * empty string and a missing index with 0.
 */
namespace GarbeNo.PDFMergician.Expressions.UI
{
	public class ReferenceItem
	{
		string text;
		int imageIndex;
		string description;

        public ReferenceItem()
            : this("", 0, "") {}
        public ReferenceItem(string text)
            : this(text, 0, "") {}
        public ReferenceItem(string text, int imageIndex)
            : this(text, imageIndex, "") {}
		public ReferenceItem(string text, int imageIndex, string description)
		{
			this.text = text;
			// No range check is made, so any int, negatives included, is stored.
			this.imageIndex = imageIndex;
			this.description = description;
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
	}
}
