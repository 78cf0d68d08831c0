/*
 * A flow node that merges its children only when its boolean condition evaluates to true. Preview
 * evaluates the condition when this node is the target, and otherwise passes the preview down to
 * the child holding the target. Errors from evaluation are logged rather than thrown.
 */
using System;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	public class Conditional : FlowNode
	{
		BooleanExpression conditionExpression;

		public Conditional()
		{
			conditionExpression = new BooleanExpression(this);
		}
		
		public BooleanExpression ConditionExpression
		{
			get
			{
				return conditionExpression;
			}
			set
			{
				conditionExpression = value;
				if (conditionExpression != null)
				{
					// The expression resolves its references against this node.
					conditionExpression.ExpressionResolver = this;
				}
			}
		}
		
		public override void Preview(MergeNode mergeNode)
		{
			if (Equals(mergeNode))
			{
				try
				{
					conditionExpression.Evaluate();
				}
				catch (System.Exception e)
				{
					Log(e);
				}
			}
			else
			{
				Children.Preview(mergeNode);
			}
		}

		public override void Merge()
		{
			try
			{
				// The cast throws on a null or non-boolean result; the catch logs it and no
				// children merge.
				bool result = (bool)conditionExpression.Evaluate();
				if (result)
				{
					Children.Merge();
				}
			}
			catch (System.Exception e)
			{
				Log(e);
			}
		}
	}
}
