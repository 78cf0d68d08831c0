/*
 * A switch branch that merges its children when its condition is true and records in caseTaken
 * whether it did. The parent Switch reads caseTaken to stop trying later branches.
 */
using System;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	public class SwitchCase : SwitchElement
	{
		private BooleanExpression conditionExpression;
		private bool caseTaken;
		
		public SwitchCase()
		{
			conditionExpression=new BooleanExpression(this);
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
					conditionExpression.ExpressionResolver = this;
				}
			}
		}

		public override void Preview(MergeNode mergeNode)
		{
			// Resetting first means a true value from an earlier run never carries over, even when
			// evaluation throws.
			caseTaken = false;
			if (Equals(mergeNode))
			{
				try
				{
					// Only a preview aimed at this case itself can set caseTaken; previewing a
					// descendant leaves it false.
					caseTaken = (bool)conditionExpression.Evaluate();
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
			caseTaken = false;
			try
			{
				bool result = (bool)conditionExpression.Evaluate();
				if (result)
				{
					caseTaken = true;
					Children.Merge();
				}
			}
			catch (System.Exception e)
			{
				Log(e);
			}
		}

		internal override bool CaseTaken
		{
			get
			{
				return caseTaken;
			}
		}
	}
}
