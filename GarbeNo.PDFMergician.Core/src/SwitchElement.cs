/*
 * Base for switch branches, which report through CaseTaken whether they ran.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public abstract class SwitchElement : MergeNode
	{
		internal abstract bool CaseTaken
		{
			get;
		}

		public override bool IsChildTypeAllowed(Type mergeObjectType)
		{
			MergeNode parent = this.Parent;
			// Allowed child types come from the switch's own parent; a branch without a parent or
			// grandparent accepts nothing.
			return parent != null && parent.Parent != null && parent.Parent.IsChildTypeAllowed(mergeObjectType);
		}

		public override bool NameReadOnly
		{
			get
			{
				return false;
			}
		}
	}
}
