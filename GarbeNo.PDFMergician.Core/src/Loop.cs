/*
 * A flow node that merges its children repeatedly, counting from a start value up to an end value
 * inclusive, by a step. The current counter is kept in the index field and published to
 * expressions through the query "#", so children merged in each pass can read it. Preview only
 * checks that the three expressions evaluate when this node is the target. Errors are logged, not
 * thrown.
 */
using System;
using GarbeNo.PDFMergician.Expressions;
using GarbeNo.Common.Util;

namespace GarbeNo.PDFMergician.Core
{
	public class Loop : FlowNode, IQueryNode
    {
		IntExpression startExpression;
        IntExpression endExpression;
        IntExpression stepExpression;
		/// <summary>
		/// Current loop counter, read through ResolveQuery("#"); after a merge it holds the first
		/// value past end.
		/// </summary>
		int			  index;
               
		public Loop()
		{
			startExpression = new IntExpression(this);
            endExpression = new IntExpression(this);
            stepExpression = new IntExpression(this);
        }

		public IntExpression Start
		{
			get
			{
				return startExpression;
			}
            set
            {
                startExpression = value;
                if (value != null)
                {
                    value.ExpressionResolver = this;
                }
			}
		}

		public IntExpression End
		{
			get
			{
				return endExpression;
			}
			set
			{
				endExpression = value;
                if (value != null)
                {
                    value.ExpressionResolver = this;
                }
			}
		}

		public IntExpression Step
		{
			get
			{
				return stepExpression;
			}
			set
			{
				stepExpression = value;
                if (value != null)
                {
                    value.ExpressionResolver = this;
                }
			}
		}
		
		public override void Preview(MergeNode mergeNode)
		{
			if (Equals(mergeNode))
			{
				try
				{
					startExpression.Evaluate();
					endExpression.Evaluate();
					stepExpression.Evaluate();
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
                int i = (int)startExpression.Evaluate();
                int end = (int)endExpression.Evaluate();
                // An empty step text means a step of 1, and a step expression that evaluates to
                // null also falls back to 1.
                int step = 1;
                if (!StringUtil.IsEmpty(stepExpression.Text))
                {
                    object stepValue = stepExpression.Evaluate();
                    step = (stepValue != null) ? ((int) stepValue) : 1;
                }

                // A step of at least 1 makes the counter rise on every pass; anything smaller is
                // logged and nothing merges.
                if (step < 1)
                {
                    Log(Severity.Error, string.Format("Step is less then 1 (step = {0})", step));
                }
                else
                {
                    index = i;
                    // Example: start 1, end 7, step 3 merges the children with index 1, 4 and 7; a
                    // start above end merges nothing.
                    while (index <= end)
                    {
                        Children.Merge();
                        index += step;
                    }
                }
			}
			catch (System.Exception e)
			{
				Log(e);
			}
		}

		public string[] GetQueries(string query)
		{
			String[] q = new String[1];
			// "#" is the only query this node answers.
			q[0] = "#";
			return q;
		}

		public override object ResolveQuery(String query)
		{
			if (query == "#")
			{
				return index;
			}

			// Other queries fall through to the base node's resolution.
			return base.ResolveQuery(query);
		}
	}
}
