/*
 * Serves rows as the nodes an XPath selects from an XML document. In Document context, Reset loads
 * the XML from a local file, or through WebClient when no file exists at that path, and selects
 * the XPath from the root. In ParentNode context, the XPath is applied to the current row of the
 * XmlDataSource on an enclosing Data node named by ParentNodeName, so that parent must already be
 * positioned on a row. Next moves to the following node, and GetValue evaluates each identifier as
 * XPath relative to the current node. The path and XPath helpers follow the same parent chain up
 * to the document-rooted source, for query suggestions.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.XPath;


using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;
using XPathExpression = GarbeNo.PDFMergician.Expressions.XPathExpression;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>Provides a data source from an XML file.</summary>
	public class XmlDataSource : DataSource
	{
		/// <summary>
		/// Null until Reset has run, and null again after End.
		/// </summary>
		private XPathNodeIterator xPathIterator;
		private ContextNodeType contextNodeType;
		private ComplexTextExpression path;
		private string parentNodeName;
		private XPathExpression xpath;
		/// <summary>
		/// Rebuilt on every GetConcatenatedXPath call in ParentNode context, and never set in
		/// Document context.
		/// </summary>
		private XPathExpression concatenatedXPath;

		#region Construction ---------------------------------------------------

		public XmlDataSource()
		{
		}

		#endregion

		#region DataSource -----------------------------------------------------

		public override void Reset()
		{
			// Any other context value leaves the iterator as it was.
			switch (this.ContextNode)
			{
				case ContextNodeType.Document: 
					resetDocumentContext();
					break;
				case ContextNodeType.ParentNode:
					resetParentContext();
					break;
				default:
					break;
			}
		}

		private void resetParentContext()
		{
			if (parentNodeName == null)
			{
				throw new ParentNodeNotSpecifiedException();
			}
			
			XmlDataSource parent = findParentXmlDataSource();

			if (parent == null)
			{
				throw new ParentXmlDataSourceNotFound(this.parentNodeName);
			}

            // The navigator for the parent's current row is null if the parent has not been reset.
            // If the parent row is an order element and this XPath is "item", the order's item
            // children are selected.
            XPathNavigator navigator = parent.current;
            string value = xpath.Evaluate() as string;
            this.xPathIterator = navigator.Select(value);
		}

		private void resetDocumentContext()
		{
			if (path == null)
			{
				throw new XmlFileNotSpecifiedException();
			}
			
			string evaluatedExpression = path.Evaluate() as string;
			Stream stream = null;

			try
			{
				// Any path that is not an existing local file is opened as a URL.
				if (File.Exists(evaluatedExpression))
				{
					stream = new FileStream(evaluatedExpression, FileMode.Open, FileAccess.Read);
				}
				else
				{
					WebClient webClient = new WebClient();
					stream = webClient.OpenRead(evaluatedExpression);
				}

				if (stream == null)
				{
					throw new FileNotFoundException( evaluatedExpression + " could not be found." );
				}

				StreamReader xmlReader = new StreamReader(stream);

                XPathDocument xPathDocument = null;

                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are ignored and no resolver is set, so no external DTD or entity is
                    // fetched while parsing.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    xPathDocument = new XPathDocument(XmlReader.Create(xmlReader, settings));
                }
                catch (Exception e)
                {
                    // Parse errors are rethrown with the path and the parser's message.
                    throw new InvalidXmlDocumentException(evaluatedExpression, e.Message);
                }
			
                XPathNavigator navigator = xPathDocument.CreateNavigator();
                string value = xpath.Evaluate() as string;
                // XPathDocument reads the whole input when it is created, so the stream can be
                // closed in the finally block while the iterator stays usable.
                this.xPathIterator = navigator.Select(value);
			}
			finally
			{
				if (stream != null) stream.Close();
			}
		}

		public override bool Next()
		{
			// The first call moves onto the first selected node. Reset must have run before this
			// is called.
			return this.xPathIterator.MoveNext();
		}

		public override void End()
		{
			this.xPathIterator = null;
		}

		public override int Execute(string sql)
		{
			return 0;
		}

		public override object GetValue(string identifier)
		{
			object result = null;

			try
			{
				// The identifier is an XPath evaluated against the current row node, such as
				// "name" or "@id". The result can be a number, string, boolean or node set.
				result = this.xPathIterator.Current.Evaluate(identifier);
			}
			catch (Exception e)
			{
				throw new XPathExpressionException(string.Format("'{0}' could not be evaluated: {1}", identifier, e.Message));
			}

			// A node set is reduced to the string value of its first node. For a row holding a
			// name element with text A, "name" gives "A". An empty set raises an exception instead
			// of returning null.
			if (result is XPathNodeIterator)
			{
				XPathNodeIterator nodeIterator = result as XPathNodeIterator;

				if (nodeIterator.MoveNext())
				{
					result = nodeIterator.Current.Value;
				}
				else
				{
					throw new XPathExpressionException(string.Format("'{0}' returns an empty node set.", identifier));
				}
			}
			return result;
		}

		/// <summary>
		/// Creates the XPath and path expressions on first use. The third entry holds the
		/// concatenated XPath only after GetConcatenatedXPath has run in ParentNode context, and is
		/// null otherwise.
		/// </summary>
		internal override Expression[] getExpressions()
		{
			if (this.xpath == null) 
			{ 
				this.xpath = new XPathExpression(this.data);
			}
			if (this.path == null) 
			{ 
				this.path = new ComplexTextExpression(data);
			}
		
			Expression[] returnValue = new Expression[3];
			returnValue[0] = xpath;
			returnValue[1] = this.path;
            returnValue[2] = this.concatenatedXPath;

			return returnValue;
		}

		/// <summary>
		/// Loads the document named by GetXmlDataSourcePath. In ParentNode context that path comes
		/// from the document-rooted ancestor source. This is used for suggestions and does not
		/// depend on any iteration state.
		/// </summary>
		private XPathNavigator getNavigator()
		{
			string evaluatedExpression = this.GetXmlDataSourcePath().Evaluate() as string;

			Stream stream = null;

			try
			{
				if (File.Exists(evaluatedExpression))
				{
					stream = new FileStream(evaluatedExpression, FileMode.Open, FileAccess.Read);
				}
				else
				{
					WebClient webClient = new WebClient();
					stream = webClient.OpenRead(evaluatedExpression);
				}

				if (stream == null)
				{
					throw new FileNotFoundException(evaluatedExpression + " could not be found.");
				}

				StreamReader xmlReader = new StreamReader(stream);

				XPathDocument xPathDocument = null;

                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    xPathDocument = new XPathDocument(XmlReader.Create(xmlReader, settings));
                }
                catch (Exception e)
                {
                    throw new InvalidXmlDocumentException(evaluatedExpression, e.Message);
                }

				XPathNavigator navigator = xPathDocument.CreateNavigator();

				return navigator;
			}
			finally
			{
				if (stream != null) stream.Close();
			}
		}

		internal override string[] getQueries(string query)
		{
			// Suggests child element names under the context path. With a prefix "a/b" the XPath is
			// "context/a/*[starts-with(name(), 'b')]", and an invalid XPath yields no suggestions.
			XPathNavigator navigator = this.getNavigator();
			XPathNodeIterator iterator;

            System.Collections.Specialized.StringCollection result = new System.Collections.Specialized.StringCollection();

            if (navigator != null)
			{
				iterator = null;
				string contextQuery = this.GetConcatenatedXPath().Evaluate() as string;
				try
				{
					if (query == null || query.Length == 0)
					{
						iterator = navigator.Select(contextQuery + "/*");
					}
					else
					{
						int slash = query.LastIndexOf('/');
						iterator = navigator.Select(contextQuery + "/" + query.Substring(0, slash + 1) + "*[starts-with(name(), '" + query.Substring(slash + 1) + "')]");
					}
				}
				catch (XPathException)
				{
				}

                if (iterator != null)
                {
                    while (iterator.MoveNext())
                    {
                        // filter out already added elements
                        if (!result.Contains(iterator.Current.Name))
                        {
                            // Each element name is listed only once, although the same element
                            // repeats under every row.
                            result.Add(iterator.Current.Name);
                        }
                    }
                }
			}
            string[] temp = new string[result.Count];
            result.CopyTo(temp,0);
			return temp;
		}

		#endregion

		#region Methods --------------------------------------------------------

		/// <summary>
		/// The walk starts above this source's own Data node, so that node never matches itself. It
		/// stops at the first ancestor whose Name equals ParentNodeName. That ancestor's source is
		/// returned only if the ancestor is a Data node holding an XmlDataSource; otherwise the
		/// result is null.
		/// </summary>
		private XmlDataSource findParentXmlDataSource()
		{
			MergeNode node = this.getData();
			MergeNode parent = (node != null)? node.Parent : null;
			while (parent != null && parent.Name != this.ParentNodeName)
			{
				parent = parent.Parent;
			}

			if (parent != null && parent is Data && parent.Name == this.ParentNodeName)
			{
				XmlDataSource parentDataSource = (parent as Data).DataSource as XmlDataSource;
                return parentDataSource;
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region Properties -----------------------------------------------------

		/// <summary>
		/// The node of the row this source is currently on. Child sources in ParentNode context
		/// select relative to it.
		/// </summary>
		private XPathNavigator current
		{
			get 
			{
				if (this.xPathIterator == null)
				{
					return null;
				}
				else
				{
					return this.xPathIterator.Current;
				}
			}
		}

        ///<summary>Returns the resolved path to the data store.</summary>
		public ComplexTextExpression GetXmlDataSourcePath()
		{
			// In ParentNode context this recurses through the parents until a Document-context
			// source supplies the path.
			if (this.ContextNode == ContextNodeType.Document)
			{
				return this.Path;
			}
			else
			{
				XmlDataSource parent = this.findParentXmlDataSource();
                return parent.GetXmlDataSourcePath();
			}
		}

        ///<summary>Returns the resolved XPath query.</summary>
		public ComplexTextExpression GetConcatenatedXPath()
		{
			if (this.ContextNode == ContextNodeType.Document)
			{
				return this.XPath;
			}
			else
			{
				XmlDataSource parent = this.findParentXmlDataSource();

				// The parent's resolved XPath and this XPath are joined with a slash. For a parent
				// "/orders/order" and this "item", the result is "/orders/order/item". Deeper
				// chains resolve through the same recursion.
				this.concatenatedXPath = new XPathExpression(this.getData(), parent.GetConcatenatedXPath().Text);
				this.concatenatedXPath.Text = this.concatenatedXPath.Text + "/" + xpath.Text;
				return this.concatenatedXPath;
			}
		}

        ///<summary>Sets or returns the xml data source path.</summary>
		public ComplexTextExpression Path
		{
			get { return this.path; }
			set 
			{ 
				this.path = value;
				this.setDirty();
			}
		}

        ///<summary>Sets or returns the parent node name. Used if the context is a parent node.</summary>
		public string ParentNodeName
		{
			get { return this.parentNodeName; }
			set 
			{ 
				this.parentNodeName = value;
				this.setDirty();
			}
		}

        ///<summary>Sets or returns the XPath query applied to the context node.</summary>
		public XPathExpression XPath
		{
			get { return this.xpath; }
			set 
			{ 
				this.xpath = value;
				this.setDirty();
			}
		}

        ///<summary>Sets the context node of the XPath data source.</summary>
		public ContextNodeType ContextNode
		{
			get { return this.contextNodeType; }
			set { this.contextNodeType = value; }
		}
		#endregion
	}
}
