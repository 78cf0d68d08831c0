/*
 * Represents one page in the merge tree, copied from a template PDF found by a path expression and
 * a page index. Template documents are loaded from disk or a URL and cached per path. A cached
 * copy is reloaded when the source's last-modified time is newer. During Merge, children edit the
 * template page and queue shapes through AddTargetPageShape. The page is then appended to the
 * parent OutputDocument's target document, and the queued shapes are laid onto its overlay.
 * Compare and Synchronize reconcile field children with another Page, and queries of the form
 * "child:query" are forwarded to the named child.
 */
namespace GarbeNo.PDFMergician.Core
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Net;
	using System.Web;
	using GarbeNo.PDFMergician.Expressions;
	using TallComponents.PDF;
	using TallComponents.PDF.Forms;
	using TallComponents.PDF.Shapes;

	public class Page : MergeNode, IQueryNode
	{
		private const string NOTICE = "www.merge-vendor.example";

		/// <summary>
		/// Shared by every Page instance and keyed by the path string. timeStampCache holds the
		/// source time stamp recorded when each cached document was parsed.
		/// </summary>
		private static Hashtable documentCache = new Hashtable();
		private static Hashtable timeStampCache = new Hashtable();

		/// <summary>
		/// Set only by initializeFields; the TemplatePage property fetches the page again through
		/// the cache instead.
		/// </summary>
		TallComponents.PDF.Page templatePage;
		TallComponents.PDF.Page targetPage;

		ComplexTextExpression path;
		/// <summary>
		/// Stays -1 until the constructor or PageIndex sets it.
		/// </summary>
		int pageIndex = -1;

		/// <summary>
		/// Shapes queued by children during Merge. The list is cleared at the start and end of each
		/// Merge and Preview, so shapes never carry over between pages.
		/// </summary>
		ArrayList targetPageShapes = new ArrayList();

		public Page()
		{
			Path = new ComplexTextExpression();
		}

		public Page(string path, int index) : this()
		{
			Path.Text = path;
			// Loads the template and creates a Field child for each widget field on the chosen
			// page.
			initializeFields(this.path.Evaluate() as string, index);
		}

		public override bool IsChildTypeAllowed(Type mergeObjectType)
		{
			return mergeObjectType == typeof(Data)
				|| mergeObjectType == typeof(Pagination)
				|| IsA(mergeObjectType, typeof(FlowNode))
				|| IsA(mergeObjectType, typeof(CommandNode))
				|| IsA(mergeObjectType, typeof(Field));
		}

		#region Preview and Merge

		public override void Preview(MergeNode mergeNode)
		{
			OutputDocument document = GetParent(typeof(OutputDocument)) as OutputDocument;
			if (document == null)
			{
				Log(Severity.Error, "Page does not have a document parent.");
				return;
			}

			// Raised before children run, so queries made while previewing this page see its own
			// number.
			document.IncrementPageNumber();

			targetPageShapes.Clear();

			if (this.Equals(mergeNode))
			{
				// The result is discarded; evaluating the path only runs the expression for
				// preview.
				path.Evaluate();

			}
			else
			{
				Children.Preview(mergeNode);
			}			
		}

		public override void Merge()
		{
			OutputDocument document = GetParent(typeof(OutputDocument)) as OutputDocument;
			if (document == null)
			{
				Log(Severity.Error, "Page does not have a document parent.");
				return;
			}

			document.IncrementPageNumber();

			targetPageShapes.Clear();

			try
			{
				TallComponents.PDF.Page localPage = TemplatePage;
				if (localPage != null)
				{
					// While children merge, targetPage is the template page itself, so
					// GetTargetPageField finds template fields and children change them before the
					// page is appended.
					targetPage = localPage;
					Children.Merge();
					// Shapes are added to the page returned by Append, not to the template page.
					targetPage = document.TargetDocument.Pages.Append(localPage);
					foreach (Shape shape in targetPageShapes)
					{
						targetPage.Overlay.Add(shape);
					}
					if (Project.Evaluation)
					{
						PrintEvaluationNotice(targetPage);
					}

					// Cleared so TargetPage and GetTargetPageField return null outside Merge.
					targetPage = null;
					targetPageShapes.Clear();
				}
			}
			catch (Exception exc)
			{
				Log(exc);
			}
		}

		private void PrintEvaluationNotice(TallComponents.PDF.Page page)
		{
			string creator = Project.CreatorName;
			string evaluationNotice = NOTICE;
			
			TextShape tShape = new TextShape();

			tShape.Text = evaluationNotice;
			tShape.Font = Font.CourierBold;
			tShape.FontSize = 50;

			tShape.TextColor = System.Drawing.Color.Salmon;
			// Example: an overlay of 612 by 792 and a text width of 300 give X = (612 - 210) / 2 =
			// 201 and Y = 396 + 105 = 501. The text is then turned 45 degrees about that point.
			tShape.X = (page.VisualOverlay.Width - tShape.Width * 0.7) / 2;
			tShape.Y = page.VisualOverlay.Height / 2 + tShape.Width * 0.35;
			tShape.Rotation = 45 ;
			
			page.VisualOverlay.Add(tShape);
		}

		#endregion
		#region Completment implementation

		TallComponents.PDF.Page TargetPage
		{
			get
			{
				return targetPage;
			}
		}

		internal void AddTargetPageShape(Shape shape)
		{
			// Null shapes are dropped, so children can pass results without checking them.
			if (shape != null)
			{
				targetPageShapes.Add(shape);
			}
		}

		internal TallComponents.PDF.Forms.Field GetTargetPageField(String name)
		{
			TallComponents.PDF.Page page = TargetPage;
			if (page != null)
			{
				foreach (TallComponents.PDF.Forms.Widget widget in page.Widgets)
				{
					// Names must match exactly, case included, and the first matching widget wins.
					if (widget.Field.FullName == name)
					{
						return widget.Field;
					}
				}
			}
			return null;
		}

		internal TallComponents.PDF.Page TemplatePage
		{
			get
			{
				// The path is evaluated on every access, so the page can come from a different
				// template each time the expression changes.
				string path = this.path.Evaluate() as string;
				Document document = getTemplateDocument(path);
				return document.Pages[pageIndex];
			}
		}

		internal TallComponents.PDF.Forms.Field GetTemplatePageField(String name)
		{
			TallComponents.PDF.Page page = TemplatePage;
			if (page != null)
			{
				foreach (TallComponents.PDF.Forms.Widget widget in page.Widgets)
				{
					if (widget.Field.FullName == name)
					{
						return widget.Field;
					}
				}
			}
			return null;
		}

		#endregion

		private void initializeFields(string path, int pageIndex)
		{
			Path.Text = path;
			this.pageIndex = pageIndex;

			try
			{
				Document document = getTemplateDocument(path);

				templatePage =  document.Pages[pageIndex];
				if(templatePage == null)
				{
					throw new PageIndexOutOfRangeException();
				}

				// Add fields..
				foreach(TallComponents.PDF.Forms.Widget widget in templatePage.Widgets)
				{
					TallComponents.PDF.Forms.Field field = widget.Field;
					// Several widgets can share one field; only the first widget adds it, because
					// later ones find the name already present.
					if (!Children.HasDirectChild(field.FullName))
					{
						// Field types that Field.Create does not handle give null and are skipped.
						Field mergeField = Field.Create(field);
						if (mergeField != null)
						{	
							mergeField.Name = field.FullName;
							if (mergeField != null)
							{
								Children.Add(mergeField);
							}
							if (mergeField is OptionsField)
							{
								(mergeField as OptionsField).PopulateOptions();
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Only the message is logged. Fields added before the failure stay as children.
				Log(Severity.Error, exc.Message);
			}
		}

		public static int GetPageCount(string path)
		{
			TallComponents.PDF.Document document = getTemplateDocument(path);
			return document.Pages.Count;
		}

		internal static TallComponents.PDF.Document getTemplateDocument(string path)
		{

			// Local path or URL
			DateTime expiryTime = DateTime.Now;
			// Local files use their last write time. Any other path is opened as a URL and its
			// Last-Modified header is parsed. A missing header makes Convert.ToDateTime return
			// DateTime.MinValue, so the cached copy is never treated as stale.
			if (File.Exists(path))
			{
				expiryTime = File.GetLastWriteTime(path);
			}
			else
			{
				WebClient webClient = new WebClient();
				using (Stream s = webClient.OpenRead(path))
				{
					if (s != null)
					{
						expiryTime = Convert.ToDateTime(webClient.ResponseHeaders.Get("Last-Modified"));
					}
				}
			}

			Document document = documentCache[path] as Document;
			if (document != null)
			{
				// The cache is replaced when its stored stamp is earlier than the source's. A copy
				// cached at a 10:00 write time reloads after the file is rewritten at 10:05.
				if (((DateTime)timeStampCache[path]).CompareTo(expiryTime) < 0)
				{
					document = null;
				}
			}

			if (document == null)
			{
				MemoryStream mstream = null;
			
				if (File.Exists(path))
				{
					using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
					{
						// The whole file is copied into memory, so the file is closed before
						// parsing and the cached Document does not hold it open.
						byte[] buff = new byte[fileStream.Length];
						fileStream.Read(buff, 0, buff.Length);
						mstream = new MemoryStream(buff);
					}
				}
				else
				{
					// Fetch webstream
					WebClient webClient = new WebClient();
					using (Stream receiveStream = webClient.OpenRead(path))
					{
						mstream = new MemoryStream();
						byte[] buffer = new byte[4096];
						int read;
						// Copies the response in 4096-byte chunks until Read returns 0 at end of
						// stream.
						while ( (read = receiveStream.Read(buffer, 0, 4096)) != 0 )
						{
							mstream.Write(buffer, 0, read);
						}
					}
				}

				try
				{
					// Any parse failure becomes InvalidPDFException. The caches are updated only
					// after a successful parse.
					document = new Document(new BinaryReader(mstream));
					documentCache[path] = document;
					timeStampCache[path] = expiryTime;
				}
				catch
				{
					throw new InvalidPDFException();
				}
			}
			return document;
		}

		/// <summary>
		/// Fills the three lists without clearing them. Each plain field child, skipping
		/// FieldArray, is checked against syncPage. A field missing there is removed. A field of
		/// the same type is kept, unless both are OptionsFields with different option counts, in
		/// which case it is replaced. A field whose type changed is also replaced. Fields only in
		/// syncPage are added afterwards.
		/// </summary>
		public void Compare(Page syncPage, ArrayList addThese, ArrayList keepThese, ArrayList removeThese)
		{
			foreach (MergeNode child in Children)
			{
				// Don't examine template Fieldarrays, these are the repeating fields
				if (child is Field && !(child is FieldArray))
				{
					Field synchField = syncPage.Children[child.Name] as Field;
					if (synchField == null)
					{	// No field
						removeThese.Add(child);
					}
					else if (synchField.GetType().Equals(child.GetType()))
					{	// Same field - but it may neither be OptionsField or it
						// may have a different number of options - remove
						OptionsField priorField = child as OptionsField;
						OptionsField synchOptionsField = synchField as OptionsField;
						if (priorField != null && synchOptionsField != null)
						{
							if (priorField.Options.Length != synchOptionsField.Options.Length)
							{
								removeThese.Add(child);
								addThese.Add(synchField);
							}
							else
							{
								keepThese.Add(child);
							}
						}
						else
						{
							keepThese.Add(child);
						}
					}
					else
					{	// Field has changed - remove and refetch
						removeThese.Add(child);
						addThese.Add(synchField);
					}
				}
			}
			// The foreach casts every child of syncPage to Field, so syncPage must contain only
			// Field children.
			foreach (Field field in syncPage.Children)
			{
				Field mergeField = Children[field.Name] as Field;
				if (mergeField == null)
				{
					addThese.Add(field);
				}
			}
		}

		public void Synchronize(ArrayList addThese, ArrayList removeThese)
		{
			// Removals run first, so a replaced field's old node is gone before its same-named
			// replacement is added.
			foreach (MergeNode child in removeThese)
			{
				Children.Remove(child);
			}
			foreach (MergeNode child in addThese)
			{
				Children.Add(child);
			}
		}

		#region Properties

		public ComplexTextExpression Path
		{
			get
			{
				return path;
			}

			set 
			{
				path = value;
				path.ExpressionResolver = this;
				SetDirty();
			}
		}

		public int PageIndex
		{
			get
			{
				return pageIndex;
			}
			// Setting the index does not reload templatePage or rebuild the field children.
			set
			{
				this.pageIndex = value;
				SetDirty();
			}
		}

		#endregion

		#region IQuery implementation
		public string[] GetQueries(string query)
		{
			ArrayList list = new ArrayList();
			string[] queries;

			foreach(MergeNode child in Children)
			{
				if (child is IQueryNode)
				{
					queries = (child as IQueryNode).GetQueries(query);

					if (queries != null)
					{
						if (queries.Length > 0)
						{
							foreach(string childQuery in queries)
							{
								// Each child query is prefixed with the child's name and a colon,
								// the form ResolveQuery splits again.
								list.Add(child.Name + ':' + childQuery);
							}
						}
					}
				}
			}
			return (string[]) list.ToArray(typeof(string));
		}

		public override object ResolveQuery(string query)
		{
			// Splits at the first colon, so "A:B:C" forwards "B:C" to child "A". A leading colon
			// or no colon falls through to the base lookup.
			int divider = query.IndexOf(':');
			if (divider > 0)
			{
				string name = query.Substring(0, divider);
				MergeNode node = Children[name];
				if (node != null)
				{
					return node.ResolveQuery(query.Substring(divider+1));
				}
			}

			return base.ResolveQuery(query);
		}

		#endregion
	}
}
