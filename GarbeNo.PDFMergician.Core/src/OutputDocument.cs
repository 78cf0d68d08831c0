/*
 * Represents one output PDF in the merge tree. Merge builds a fresh Document, fills its title,
 * author, subject and keywords from four text expressions, and lets child nodes append pages to it
 * through TargetDocument. It then passes the finished Document to the configured Exporter. Pages
 * share state with this node: they raise pageNumber through IncrementPageNumber, and
 * ResolveQuery("PAGENUMBER") reads that count back. Field nodes check and record their names in
 * writtenFields. An Exporter must be assigned before Merge, and TargetDocument is only non-null
 * while Merge runs.
 */
namespace GarbeNo.PDFMergician.Core
{
	using System;
	using System.Collections;
	using System.IO;
	using GarbeNo.PDFMergician.Expressions;
	using TallComponents.PDF;

	public class OutputDocument : MergeNode, IQueryNode
	{
		/// <summary>
		/// Query names answered by ResolveQuery and offered by GetQueries. The switch matches them
		/// case-sensitively. FILENAME, FOLDER and PATH work only when the exporter is a
		/// DiskExporter.
		/// </summary>
		const string PAGENUMBER = "PAGENUMBER";
		const string FILENAME = "FILENAME";
		const string PATH = "PATH";
		const string FOLDER = "FOLDER";

		Exporter exporter = null;
		ComplexTextExpression title;
		ComplexTextExpression subject;
		ComplexTextExpression author;
		ComplexTextExpression keywords;
		Document targetDocument = null;
		/// <summary>
		/// Reset to 0 at the start of Preview and Merge, then raised once by each Page before its
		/// children run. While the third page's children merge, PAGENUMBER therefore resolves to 3.
		/// </summary>
		int pageNumber = 0;

		/// <summary>
		/// Field names written during the current Merge, keyed by name. The table is cleared at the
		/// start of every Merge.
		/// </summary>
		private readonly Hashtable writtenFields = new Hashtable();

		public OutputDocument()
		{
			Title = new ComplexTextExpression();
			Author = new ComplexTextExpression();
			Subject = new ComplexTextExpression();
			Keywords = new ComplexTextExpression();
		}

		public ComplexTextExpression Title
		{
			get
			{
				return title;
			}

			set
			{
				title = value;
				// Expression references are resolved against this node. A null value makes this
				// line throw before SetDirty runs.
				title.ExpressionResolver = this;
				SetDirty();
			}
		}

		public ComplexTextExpression Subject
		{
			get
			{
				return subject;
			}

			set
			{
				subject = value;
				subject.ExpressionResolver = this;
				SetDirty();
			}
		}

		public ComplexTextExpression Author
		{
			get
			{
				return author;
			}

			set
			{
				author = value;
				author.ExpressionResolver = this;
				SetDirty();
			}
		}

		public ComplexTextExpression Keywords
		{
			get
			{
				return keywords;
			}

			set
			{
				keywords = value;
				keywords.ExpressionResolver = this;
				SetDirty();
			}
		}

		/// <summary>
		/// Always returns null, whatever the project holds.
		/// </summary>
		public Security Security
		{
			get
			{
				return null;
			}
		}

		public override bool NameReadOnly
		{
			get
			{
				return false;
			}
		}

		public override bool IsChildTypeAllowed(Type type)
		{
			// Only Page and Data are accepted by exact type; FlowNode and CommandNode are tested
			// through IsA instead.
			return type.Equals(typeof(Page)) || type.Equals(typeof(Data)) || IsA(type, typeof(FlowNode)) || IsA(type, typeof(CommandNode));
		}

		#region Preview and Merge

		public override void Preview(MergeNode mergeNode)
		{
			// Pages increment this while previewing, so numbering restarts from 1 on every
			// preview.
			pageNumber = 0;

			if (this.Equals(mergeNode))
			{
				try
				{
					Expression[] expressions = null;
					// Each expression is evaluated in its own try block, so one failure is logged
					// and the rest still run. The results are discarded; only the errors surface.
					if (exporter != null)
					{
						expressions = exporter.getExpressions();
						foreach (Expression expression in expressions)
						{
							try
							{
								if (expression != null)
								{
									expression.Evaluate();
								}
							}
							catch(Exception exc)
							{
								Log(exc);
							}
						}
					}

					expressions = new Expression[]{title, author, subject, keywords};
					foreach (Expression expression in expressions)
					{
						try
						{
							if (expression != null)
							{
								expression.Evaluate();
							}
						}
						catch(Exception exc)
						{
							Log(exc);
						}
					}
				}
				catch(Exception exc)
				{
					Log(exc);
				}
			}
			else
			{
				// This node is not the one being previewed, so the preview passes to the children,
				// which still raise pageNumber.
				Children.Preview(mergeNode);
			}
		}

		public override void Merge()
		{
			pageNumber = 0;
			writtenFields.Clear();

			// Without a Page child nothing is exported. The error is logged and targetDocument is
			// left untouched.
			if (FindChild(typeof(Page)) == null)
			{
				Log(Severity.Error, "Document has no pages.");
				return;
			}

			if(exporter == null)
			{
				Log(Severity.Error, "No export method defined.");
				return;
			}

			try
			{
				// The new Document lives only for this merge. Pages reach it through
				// TargetDocument while Children.Merge runs.
				targetDocument = new Document();
				targetDocument.Creator = string.Format("{0} (Core={1})",Project.CreatorName, GetAssemblyVersion());
				// Each "as string" yields null when an expression evaluates to a non-string,
				// leaving that metadata entry unset.
				targetDocument.Author = author.Evaluate() as string;
				targetDocument.Title = title.Evaluate() as string;
				targetDocument.Subject = subject.Evaluate() as string;
				targetDocument.Keywords = keywords.Evaluate() as string;

				Children.Merge();

				// When a child cancels, export is skipped but targetDocument is still cleared
				// below.
				if(!Children.Cancelled)
				{
					DateTime start = DateTime.Now;

					Log(Severity.Diagnostics, "Start exporting '"+Name+"'");
					if(Exporter.Export(this, targetDocument) == true)
					{
						// Whole seconds and milliseconds, so an export of 75.2 s is logged as
						// "75.200".
						TimeSpan time = DateTime.Now.Subtract(start); 
						Log(
							Severity.Diagnostics, 
							string.Format("Successfully exported document '{0}' ({1}.{2:d3} seconds)", Name, (int) time.TotalSeconds, time.Milliseconds)); 
					}
				}
				targetDocument = null;
			}
			catch (Exception exc)
			{
				Log(exc);
			}
		}

		private string GetAssemblyVersion()
		{
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
		#endregion
		#region Complement implementation
		internal void RegisterWrittenField(Field field)
		{
			// Hashtable.Add throws ArgumentException on a name already present, so callers check
			// CanWriteField first.
			writtenFields.Add(field.Name, field);
		}

		internal bool CanWriteField(Field field)
		{
			return !writtenFields.ContainsKey(field.Name);
		}

		/// <summary>
		/// Null outside Merge, and null before the first Merge.
		/// </summary>
		internal Document TargetDocument
		{
			get
			{
				return targetDocument;
			}
		}

		internal void IncrementPageNumber()
		{
			pageNumber++;
		}

		#endregion

		#region IExpressionResolver Members

		/// <summary>
		/// Always returns null; no expression text is resolved here.
		/// </summary>
		public object ResolveExpression(string Expression)
		{
			return null;
		}

		#endregion

		#region Exporter Framework

		public Exporter Exporter
		{
			get
			{
				return exporter;
			}
			set
			{
				exporter = value;
				// Links the exporter back to this document. A null value throws here, before
				// SetDirty runs.
				exporter.setOutputDocument(this);
				SetDirty();
			}
		}

		#endregion

		#region IQueryNode Members

		public override object ResolveQuery(string query)
		{
			switch (query)
			{
				case PAGENUMBER:
					return pageNumber;

				// Without a DiskExporter, each of FILENAME, FOLDER and PATH logs an error and
				// throws MergeException.
				case FILENAME:
					DiskExporter diskFile = exporter as DiskExporter;
					if (diskFile == null)
					{
						Log(Severity.Error, Name + ":FILENAME can only be used in relation with 'Save to disk'");
						throw new MergeException();
					}
					return diskFile.File.Evaluate() as string;

				case FOLDER:
					DiskExporter diskFolder = exporter as DiskExporter;
					if (diskFolder == null)
					{
						Log(Severity.Error, Name + ":FOLDER can only be used in relation with 'Save to disk'");
						throw new MergeException(Name + ":FOLDER can only be used in relation with 'Save to disk'");
					}
					return diskFolder.Folder.Evaluate() as string;

				case PATH:
					DiskExporter diskPath = exporter as DiskExporter;
					if (diskPath == null)
					{
						Log(Severity.Error, Name + ":PATH can only be used in relation with 'Save to disk'");
						throw new MergeException(Name + ":PATH can only be used in relation with 'Save to disk'");
					}
					string folder = diskPath.Folder.Evaluate() as string;
					string file = diskPath.File.Evaluate() as string;

					// Folder "out" and file "a.pdf" give "out\a.pdf" on Windows. If file is
					// rooted, Path.Combine returns file alone. A null part throws
					// ArgumentNullException.
					return Path.Combine(folder, file);
			}

			// Unknown names, including differently cased ones such as "pagenumber", resolve to
			// null.
			return null;
		}

		public string[] GetQueries(string query)
		{
			// The query argument is ignored; only the exporter's type decides the list.
			if (exporter is DiskExporter)
			{
				return new string[]{PAGENUMBER, FILENAME, FOLDER, PATH};
			}

			return new string[]{PAGENUMBER};
		}

		#endregion
	}
}
