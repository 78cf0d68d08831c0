/*
 * Runs a block of child nodes once per row of a data source and answers their queries against the
 * current row. Merge and Preview follow the same sequence: Reset the source, call Next until it
 * returns false or the run is cancelled, merge or preview the children for each row, then call
 * End. ResolveQuery serves "#" from the row counter and passes every other query to the source's
 * GetValue. Pagination children can read extra rows and keep the counter in step through
 * IncrementIndex.
 */
using System;

using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Provider of data for the document.
	/// </summary>
	public class Data : MergeNode, IQueryNode
	{
		#region Fields ---------------------------------------------------------

		/// <summary>
		/// Zero-based number of the current row, returned for "#". It is set to 0 before each
		/// iteration and increased after each row's children have run.
		/// </summary>
		private int index;
		private DataSource dataSource;
        /// <summary>
        /// Defaults to true, so an empty source is logged as a warning unless this is switched off.
        /// </summary>
        private bool treatEmptyAsWarning = true;

		#endregion

		#region Construction ---------------------------------------------------

        ///<summary>Constructor.</summary>
		public Data()
		{
		}

		#endregion

		#region Properties -----------------------------------------------------

        ///<summary>Sets or returns the data source.</summary>
		public DataSource DataSource
		{
			get { return this.dataSource; }
			set
			{
				this.dataSource = value;
				// Links the source back to this node before the node is marked dirty.
				this.dataSource.setData(this);
				SetDirty();
			}
		}

        ///<summary>Sets or returns if an warning should be given if the data source is empty.</summary>
        public bool TreatEmptyAsWarning
        {
            get { return treatEmptyAsWarning; }
            set
            {
                treatEmptyAsWarning = value;
                SetDirty();
            }
        }

        ///<summary>Returns true if the child node type is allowed.</summary>
		public override bool IsChildTypeAllowed(Type type)
		{
			// FieldArray is allowed only below a Page. OutputDocument is allowed only when no
			// OutputDocument is above this node. Page is allowed only inside an OutputDocument and
			// not inside another Page. Data nodes and any FlowNode or CommandNode subtype are
			// always allowed.
			if (type == typeof(FieldArray))
			{
				// we must be within a page
				return GetParent(typeof(Page)) != null;
			}
			else if (type.Equals(typeof(OutputDocument)))
				return GetParent(typeof(OutputDocument)) == null;
			else if (type.Equals(typeof(Page)))
				return GetParent(typeof(OutputDocument)) != null && GetParent(typeof(Page)) == null;
            else if (type.Equals(typeof(Data)) || IsA(type, typeof(FlowNode)) || IsA(type, typeof(CommandNode)))
				return true;

			return false;
		}

        ///<summary>Returns false.</summary>
		public override bool NameReadOnly { get { return false; } }

		#endregion



		#region MergeNode ------------------------------------------------------


		public override void Merge()
		{
			if (this.dataSource == null)
			{
				this.Log(Severity.Error, "No data source has been defined.");
				return;
			}

			try
			{
				// Reset must come before the first Next, because it opens the rows the loop reads.
				this.dataSource.Reset();
				this.index = 0;
				this.Log(Severity.Diagnostics, "Successfully initialized data source '" + this.Name + "'" );

                bool isEmpty = true;

				// With three rows, the children run with index 0, 1 and 2, and each sees that
				// row's values through ResolveQuery.
				while (this.dataSource.Next())
				{
                    // allow the user to cancel the merging
					if (this.Children.Cancelled) 
					{
						this.Log(Severity.Diagnostics, "Iterating data source '" + this.Name + "' cancelled." );
						break;
					}

                    isEmpty = false;
					this.Children.Merge();
					this.index++;
				}
                // It should be a warning if there is no content defined in the data source
                if (isEmpty && !this.Children.Cancelled && TreatEmptyAsWarning)
                {
                    // This is logged only when Next returned false on the first call, the run was
                    // not cancelled and the flag is set.
                    this.Log(Severity.Warning, String.Format("Data source defined in '{0}' is empty.",this.Name));
                }
			}
			catch (Exception e)
			{
				// Errors from Reset, Next or the children are logged, not rethrown. Control then
				// reaches End, so the source is closed after a failure as well.
				this.Log(e);
			}

			this.dataSource.End();
			this.index = 0;
			this.Log(Severity.Diagnostics, "Successfully closed data source '" + this.Name + "'.");
		}

		/// <summary>
		/// Pagination calls this when it reads extra rows itself, so "#" stays in line with the row
		/// the source is on.
		/// </summary>
		internal void IncrementIndex()
		{
			this.index++;
		}

		public override void Preview(MergeNode mergeNode)
		{
			if (this.dataSource == null)
			{
				this.Log(Severity.Error, "No data source has been defined.");
				return;
			}

			// When this node is the preview target, the source is not iterated. Its expressions
			// are evaluated so their errors are logged. Null entries are skipped, and each failure
			// is logged separately so the remaining expressions still run.
			if (this.Equals(mergeNode))
			{
				Expression[] expressions = this.dataSource.getExpressions();
				foreach(Expression expression in expressions)
				{
					try
					{
						if (expression != null) expression.Evaluate();
					}
					catch (Exception e)
					{
						this.Log(e);
					}
				}
			}
			else
			{
				// For any other target, rows are iterated as in Merge, and the target is passed
				// down to the children's Preview.
				try
				{
					this.dataSource.Reset();
					this.index = 0;
					this.Log(Severity.Diagnostics, "Successfully initialized data source '" + this.Name + "'" );
                    bool isEmpty = true;

					while (this.dataSource.Next())
					{
						// allow the user to cancel the merging
						if (this.Children.Cancelled) 
						{
							this.Log(Severity.Diagnostics, "Iterating data source '" + this.Name + "' cancelled." );
							break;
						}

                        isEmpty = false;
						this.Children.Preview(mergeNode);
						this.index++;
					}

                    // It should be a warning if there is no content defined in the data source
                    if (isEmpty && !this.Children.Cancelled && TreatEmptyAsWarning)
                    {
                        this.Log(Severity.Warning, String.Format("Data source defined in '{0}' is empty.", this.Name));
                    }
				}
				catch (Exception e)
				{
					this.Log(e);
				}

				this.dataSource.End();
				this.Log(Severity.Diagnostics, "Successfully closed data source '" + this.Name + "'.");
			}
		}

		/// <summary>
		/// "#" returns the boxed row counter. Any other text is treated as a field or expression of
		/// the source for the current row.
		/// </summary>
		public override object ResolveQuery(string query)
		{
			if (query == "#")
			{
				return this.index;
			}
			else
			{
				return dataSource.GetValue(query);
			}
		}

		/// <summary>
		/// Suggests query names for a prefix. For an empty or null prefix, "#" is added at the end:
		/// if the source returns {"Name","City"}, the result is {"Name","City","#"}. With no source
		/// set, the result is null.
		/// </summary>
		public string[] GetQueries(string query)
		{
			if (this.dataSource != null)
			{
                string[] result = this.dataSource.getQueries(query);
				if (query == null || query.Length == 0)
				{
					string[] result2 = new string[result.Length + 1];
					result.CopyTo(result2, 0);
					result2[result2.Length - 1] = "#";
					return result2;
				}
                else
                    return result;
			}
			else
				return null;
		}
		#endregion
	}
}
