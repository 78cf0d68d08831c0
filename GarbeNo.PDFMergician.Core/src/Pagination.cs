using System;

using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>Enables the user to split a query into pages.</summary>
	public class Pagination : MergeNode, IQueryNode
	{
		private IntExpression pageSize;
		private int index;

        ///<summary>Constructor.</summary>
		public Pagination() : base () 
		{
			// The page-size expression resolves queries against this node.
			pageSize = new IntExpression(this);
		}

        ///<summary>Sets or returns the size of each page.</summary>
        public IntExpression PageSize
        {
            get { return this.pageSize; }
            set
            {
                this.pageSize = value;
                // A new expression is attached to this node as resolver, so its queries see "#"
                // for the position within the batch.
                if (value != null) value.ExpressionResolver = this;
            }
        }

        ///<summary>Returns false.</summary>
        public override bool NameReadOnly { get { return false; } }

		///<summary>Returns True if the child type is valid.</summary>
		public override bool IsChildTypeAllowed(Type type)
		{
			if (IsA(type, typeof(FlowNode)) || 
				IsA(type, typeof(Field)) || 
				IsA(type, typeof(CommandNode)) || 
				IsA(type, typeof(FieldArray)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public override void Merge()
		{
			this.merge();
		}

		public override void Preview(MergeNode mergeNode)
		{
			this.preview(mergeNode);
		}

		private void merge()
		{
			// Read once per batch, so a page size that depends on the data applies per batch. A
			// size of 0 or less skips the children entirely.
			int pageSize = (int)this.pageSize.Evaluate();
			this.index = 0;

			// The batch consumes records from the enclosing Data node's source. The first record
			// is already current when this runs.
			Data data = this.GetParent(typeof(Data)) as Data;
			if (data == null)
			{
				this.Log(Severity.Error, "No Data node parent found");
				return;
			}
			
            this.index = 0;
            while (this.index < pageSize)
			{
                // allow the user to cancel the merging
				if (this.Children.Cancelled) 
				{
					this.Log(Severity.Diagnostics, "Iterating pagination '" + this.Name + "' cancelled." );
					break;
				}

				this.Children.Merge();

                //this.index - 1 = index - 1 < pageSize - 1 ==> safe, never happens when pageSize = 0
				if (this.index + 1 < pageSize)
				{
					if (!data.DataSource.Next())
					{
						// When the source runs out, the partial batch ends here and the parent's
						// next Next returns false.
						break;
					}
					data.IncrementIndex();
				}
				
				this.index++;
			}
			// Reset so "#" does not report a stale position between batches.
			this.index = 0;
        }

		private void preview(MergeNode mergeNode)
		{
            int pageSize = (int)this.pageSize.Evaluate();
			this.index = 0;

			Data data = this.GetParent(typeof(Data)) as Data;
			if (data == null)
			{
				this.Log(Severity.Error, "No Data node parent found");
				return;
			}

			// Previewing the pagination node itself does nothing beyond checking that a parent
			// Data node exists.
			if (!object.ReferenceEquals(mergeNode, this))
			{
				this.index = 0;
                while (this.index < pageSize)
				{
					// allow the user to cancel the merging
					if (this.Children.Cancelled) 
					{
						this.Log(Severity.Diagnostics, "Iterating pagination '" + this.Name + "' cancelled." );
						break;
					}
                    
                    this.Children.Preview(mergeNode);

					//this.index - 1 = index - 1 < pageSize - 1 ==> safe, never happens when pageSize = 0
					if (this.index + 1 < pageSize)
					{
						if (!data.DataSource.Next())
						{
							break;
						}
						data.IncrementIndex();
					}
					
					this.index++;
				}
				this.index = 0;
			}
		}

		public string[] GetQueries(string query)
		{
            string[] result = new string[1];
            result[0] = "#";
            return result;
		}

		public override object ResolveQuery(string query)
		{
            // Outside a batch the index is 0. Any query other than "#" yields null.
            if (query == "#")
			{
				return this.index;
			}
            //case strangers who calls at a wrong time
			return null;
		}
	}
}
