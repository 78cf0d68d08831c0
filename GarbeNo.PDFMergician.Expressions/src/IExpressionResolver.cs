/*
 * Declares the node contract that expressions resolve $[Node:query] references against, and the
 * three exceptions evaluation raises: an unresolved node, a VB module that fails to compile, and
 * compiled code that throws.
 */
using System;
using System.CodeDom.Compiler;

namespace GarbeNo.PDFMergician.Expressions
{
	/// <summary>A node that expressions resolve their $[Node:query] references against.</summary>
	public interface IExpressionResolver
	{
		IExpressionResolver FindNode(string nodeName);
		Type GetDataType(string query);
		string[] GetNodeNames();
		string[] GetQueries(string nodeName, string query);
		object ResolveQuery(string query);
		void Preview();
		void SetDirty();
	}

	public class ExpressionResolverException : ApplicationException
	{
		public ExpressionResolverException(string message) : base(message) {}
	}

	/// <summary>A {...} block or VB expression did not compile.</summary>
	public class CompileException : ApplicationException
	{
		public CompileException(string vb, CompilerResults results) : base("Expression does not compile")
		{
			VB = vb;
			Results = results;
		}
		public string VB { get; private set; }
		/// <summary>
		/// Error lines and columns are one-based positions within VB, the generated module, not
		/// within the expression text.
		/// </summary>
		public CompilerResults Results { get; private set; }
	}

	/// <summary>Compiled VB code threw while it ran.</summary>
	public class RuntimeException : ApplicationException
	{
		public RuntimeException(string vb, Exception exception) : base("Expression failed at run time", exception)
		{
			VB = vb;
			Exception = exception;
		}
		public string VB { get; private set; }
		public Exception Exception { get; private set; }
	}
}
