/*
 * Defines the exception types raised during merging, all derived from MergeException so callers
 * can catch them through one base type. Most subclasses set a fixed message in their constructor.
 * The others build it from the property, node, path or query they are given, and
 * XPathExpressionException takes the whole message.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>Thrown if a merging error occurs</summary>
	public class MergeException : ApplicationException
	{
		public MergeException() {}
		public MergeException(string message) : base(message) {}
	}

	public class PageIndexOutOfRangeException : MergeException
	{
		public PageIndexOutOfRangeException() {}
    }

	public class InvalidPDFException : MergeException
	{
		public InvalidPDFException() {}
    }

	public class NotSpecifiedException : MergeException
	{
		/// <summary>
		/// For property "Path", the message reads: Property 'Path' has not been specified.
		/// </summary>
		internal NotSpecifiedException(string property) : base("Property '" + property + "' has not been specified." ) {}
    }

	public class XmlFileNotSpecifiedException : MergeException
	{
		public XmlFileNotSpecifiedException() : base("XML file has not been specified.") {}
    }

	public class ParentNodeNotSpecifiedException : MergeException
	{
		public ParentNodeNotSpecifiedException() : base("Parent XML data source has not been specified.") {}
    }

	public class ParentXmlDataSourceNotFound : MergeException
	{
		/// <summary>
		/// XmlDataSource throws this when no enclosing Data node carries the requested name, or
		/// when that node does not hold an XmlDataSource.
		/// </summary>
		public ParentXmlDataSourceNotFound(string parent) : base("Parent XML data source '" + parent + "' could not be found." ) {}
    }

	public class InvalidXmlDocumentException : MergeException
	{
		/// <summary>
		/// XmlDataSource passes the XML parser's own message as the reason, after the document
		/// path.
		/// </summary>
		public InvalidXmlDocumentException(string path, string reason) : base( path + " is invalid: " + reason) {}
    }

	public class NodeCannotResolveQueryException : MergeException
	{
		internal NodeCannotResolveQueryException(string nodeName, string query) : base(string.Format("Node '{0}' can not resolve query '{1}'", nodeName, query)) {}
    }

	public class NodeCouldNotBeFoundException : MergeException
	{
		internal NodeCouldNotBeFoundException(string nodeName) : base(string.Format("Node '{0}' could not be found", nodeName)) {}
    }

	public class XPathExpressionException : MergeException
	{
		/// <summary>
		/// XmlDataSource throws this when a field expression cannot be evaluated or selects an
		/// empty node set.
		/// </summary>
		public XPathExpressionException(string message) : base(message) {}
    }

	public class NoParentFoundException : MergeException
	{
		public NoParentFoundException() {}
    }

	public class DataSourceUnavailableException : MergeException
	{
		public DataSourceUnavailableException() {}
    }

	public class IllegalIdentifierException : MergeException
	{
		public IllegalIdentifierException() {}
    }

	public class InvalidLicenceException : MergeException
	{
		public InvalidLicenceException() : base("This product has expired, please visit us at www.productsite.example") {}
	}
}
