/*
 * A flow node that merges the first SwitchCase child whose condition holds, or else its SwitchElse
 * child if no case does. Children may only be switch elements, with at most one else. Cases are
 * tried in child order and stop at the first one taken, so the else runs only after every case
 * fails, wherever it sits among the children.
 */
using System;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	public class Switch : FlowNode
	{
		public Switch()
		{
		}

		public override bool IsChildTypeAllowed(Type mergeObjectType)
		{
			// A second else is refused once one already exists.
			if (IsA(mergeObjectType, typeof(SwitchElse)))
			{
				if (HasElseChild)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			return IsA (mergeObjectType, typeof(SwitchElement));
		}
		
		public override bool IsChildAllowed(MergeNode node)
		{
			if (node is SwitchElse)
			{
				SwitchElse child = ElseChild;
				// Re-checking the existing else itself passes, so only a different, extra else is
				// rejected.
				return child == null || node == child;
			}
			return base.IsChildAllowed (node);
		}
		
		public override void Preview(MergeNode mergeNode)
		{
			// When this node itself is the target, nothing is evaluated.
			if (this != mergeNode)
			{
				try
				{
					foreach (SwitchElement element in Children)
					{
						if (element is SwitchCase)
						{
							element.Preview(mergeNode);
							if (element.CaseTaken)
							{
								return;
							}
						}
					}

					SwitchElse elseChild = ElseChild;
					if (elseChild != null)
					{
						elseChild.Preview(mergeNode);
					}
				}
				catch (System.Exception e)
				{
					Log(e);
				}
			}
		}

		public override void Merge()
		{
			try
			{
				foreach (SwitchElement element in Children)
				{
					if (element is SwitchCase)
					{
						// Each case resets and sets its own CaseTaken during Merge, so the check
						// right after reflects this run.
						element.Merge();

						if (element.CaseTaken)
						{
							return;
						}
					}
				}

				SwitchElse elseChild = ElseChild;
				if (elseChild != null)
				{
					elseChild.Merge();
				}
			}
			catch (System.Exception e)
			{
				Log(e);
			}
		}

		public bool HasElseChild
		{
			get
			{
				return ElseChild != null;
			}
		}

		/// <summary>
		/// Returns the first else child found, or null if there is none.
		/// </summary>
		private SwitchElse ElseChild
		{
			get
			{
				foreach (MergeNode node in Children)
				{
					if (node is SwitchElse)
					{
						return (SwitchElse)node;
					}
				}
				return null;
			}
		}
	}
}
