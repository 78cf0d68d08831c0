/*
 * Base for flow-control nodes: it accepts whatever child types its parent accepts, and its name
 * stays editable.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public abstract class FlowNode : MergeNode
	{
		public FlowNode()
		{
		}

		public override bool IsChildTypeAllowed(Type mergeObjectType)
		{
			return Parent.IsChildTypeAllowed(mergeObjectType);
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
