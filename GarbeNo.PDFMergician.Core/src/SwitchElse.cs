/*
 * The default switch branch: it merges its children unconditionally and always reports CaseTaken
 * as true.
 */
namespace GarbeNo.PDFMergician.Core
{
	public class SwitchElse : SwitchElement
	{
		public SwitchElse()
		{
		}
		
		public override void Preview(MergeNode mergeNode)
		{
			if (!Equals(mergeNode))
			{
				Children.Preview(mergeNode);
			}
		}
		
		public override void Merge()
		{
			Children.Merge();
		}

		internal override bool CaseTaken
		{
			get
			{
				return true;
			}
		}
	}
}
