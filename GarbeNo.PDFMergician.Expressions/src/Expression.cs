/*
 * Splits expression text into literal runs, $[Node:query] references and {...} VB.NET blocks,
 * resolves references through an IExpressionResolver tree, and compiles blocks with Roslyn into a
 * generated module whose functions receive the resolved values as an object array. Subclasses
 * implement evaluate() on top of Parse, Block, Source, Compile and Run, while the public Evaluate
 * wraps it and offers each result to PreviewCollection. All instances share the compiled functions
 * through a static cache keyed by the generated source and guarded by a lock. PreviewCollection
 * keeps thread-static state, so that while a resolver previews, it gathers the values that
 * matching expressions take on that thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace GarbeNo.PDFMergician.Expressions
{
	/// <summary>
	/// Base of all expressions. Text holds $[Node:query] references and, where the subtype allows,
	/// {...} VB.NET blocks; the resolver is not serialized.
	/// </summary>
	public abstract class Expression
	{
		/// <summary>
		/// Never null, because the setter maps null to "", so evaluate code can call Text.Trim()
		/// without a check.
		/// </summary>
		private string text = "";

		protected Expression() {}

		protected Expression(IExpressionResolver resolver)
		{
			ExpressionResolver = resolver;
		}

		public string Text
		{
			get { return text; }
			set
			{
				// The comparison uses the normalized value, so assigning the same text, or null
				// while Text is already empty, leaves the resolver clean.
				if (text == (value ?? ""))
					return;
				text = value ?? "";
				if (ExpressionResolver != null)
					ExpressionResolver.SetDirty();
			}
		}

		[XmlIgnore]
		public IExpressionResolver ExpressionResolver { get; set; }

		public object Evaluate()
		{
			object value = evaluate();
			// Every evaluation is offered to PreviewCollection, but the value is recorded only
			// while a Create call on this thread is active and matches this expression.
			PreviewCollection.Add(this, value);
			return value;
		}

		protected abstract object evaluate();

		#region Parsing
		/// <summary>A $[Node:query] reference; Node is null for $[query].</summary>
		protected class Reference
		{
			/// <summary>
			/// Node is null for $[query] and "" for $[:query]. Only the first colon splits, so
			/// $[a:b:c] gives Node "a" and Query "b:c".
			/// </summary>
			public string Node, Query;
		}

		/// <summary>A VB expression whose references became refs(0), refs(1) ...</summary>
		protected class Block
		{
			public string Code = "";
			public List<Reference> References = new List<Reference>();

			/// <summary>
			/// Braces are not parsed as blocks here, so they stay VB code. Each reference gets its
			/// own index in text order, even when repeated: "$[A:x] + $[x]" becomes "refs(0) +
			/// refs(1)" with two References.
			/// </summary>
			public Block(string text)
			{
				foreach (object part in Parse(text, false))
				{
					if (part is Reference)
					{
						Code += "refs(" + References.Count + ")";
						References.Add((Reference) part);
					}
					else
						Code += part;
				}
			}
		}

		// index of the close matching an opener before start, or -1; references and VB strings
		// inside a {...} block are skipped whole
		private static int close(string s, int start, char open, char end)
		{
			// start lies just past the opener, so depth begins at 1. A nested opener, such as a VB
			// array literal {1, 2}, raises it, and its close lowers it again.
			int depth = 1;
			for (int i = start; i < s.Length; i++)
			{
				// Inside a block, a VB string literal is jumped over to its closing quote, so
				// braces in quotes do not count, and an unterminated string gives -1. A doubled
				// quote just ends one literal and starts the next.
				if (end == '}' && s[i] == '"')
				{
					if ((i = s.IndexOf('"', i + 1)) < 0)
						return -1;
				}
				else if (end == '}' && s[i] == '$' && i + 1 < s.Length && s[i + 1] == '[')
				{
					// A reference inside a block is skipped to its matching ], so braces in a
					// query do not count either.
					if ((i = close(s, i + 2, '[', ']')) < 0)
						return -1;
				}
				else if (s[i] == open)
					depth++;
				else if (s[i] == end && --depth == 0)
					return i;
			}
			return -1;
		}

		/// <summary>Splits text into literal strings, References and (with blocks) Blocks.</summary>
		protected static List<object> Parse(string s, bool blocks)
		{
			List<object> parts = new List<object>();
			StringBuilder literal = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				int j = -1;
				// When no matching close exists for $[ or {, close gives -1 and the character
				// falls through to the literal branch, so the opener stays plain text.
				if (s[i] == '$' && i + 1 < s.Length && s[i + 1] == '[' && (j = close(s, i + 2, '[', ']')) > 0)
				{
					string[] nq = s.Substring(i + 2, j - i - 2).Split(new char[] { ':' }, 2);
					Reference r = new Reference();
					r.Node = nq.Length > 1 ? nq[0] : null;
					r.Query = nq[nq.Length - 1];
					add(parts, literal, r);
				}
				else if (blocks && s[i] == '{' && (j = close(s, i + 1, '{', '}')) > 0)
					add(parts, literal, new Block(s.Substring(i + 1, j - i - 1)));
				else
				{
					literal.Append(s[i]);
					continue;
				}
				i = j;
			}
			// A null part only flushes the trailing literal, so consecutive literal characters
			// always form one string part.
			add(parts, literal, null);
			return parts;
		}

		private static void add(List<object> parts, StringBuilder literal, object part)
		{
			if (literal.Length > 0)
				parts.Add(literal.ToString());
			literal.Length = 0;
			if (part != null)
				parts.Add(part);
		}

		protected object Resolve(Reference reference)
		{
			// A missing resolver and an unknown node both raise ExpressionResolverException. The
			// query then goes to the node that FindNode returned, not to this expression's own
			// resolver.
			IExpressionResolver node = ExpressionResolver == null ? null : ExpressionResolver.FindNode(reference.Node);
			if (node == null)
				throw new ExpressionResolverException(string.Format("Cannot resolve '{0}': node '{1}' not found.", reference.Query, reference.Node));
			return node.ResolveQuery(reference.Query);
		}
		#endregion

		#region VB compilation
		/// <summary>
		/// Keyed by the whole generated source, so identical block code in different expressions
		/// compiles once. A failed compilation is not stored and throws again on each evaluation.
		/// </summary>
		private static readonly Dictionary<string, Func<object[], object>[]> cache = new Dictionary<string, Func<object[], object>[]>();
		private static MetadataReference[] references;

		/// <summary>The VB module that holds one function F0, F1 ... per block.</summary>
		protected static string Source(IList<Block> blocks)
		{
			StringBuilder vb = new StringBuilder("Option Strict Off\nImports System, System.Collections, System.Data, System.Drawing, System.IO, System.Xml, Microsoft.VisualBasic\nPublic Module E\n");
			for (int i = 0; i < blocks.Count; i++)
				vb.AppendFormat("Public Function F{0}(refs As Object()) As Object\nReturn ({1}\n)\nEnd Function\n", i, blocks[i].Code);
			return vb.Append("End Module\n").ToString();
		}

		/// <summary>Compiles the source once (cached per source) and gives its functions.</summary>
		protected static Func<object[], object>[] Compile(string source, int count)
		{
			lock (cache)
			{
				Func<object[], object>[] functions;
				if (cache.TryGetValue(source, out functions))
					return functions;
				// Built on the first compilation from the assemblies that define these types,
				// which lets VB code use the namespaces imported in the header.
				if (references == null)
					references = new Type[] { typeof(object), typeof(Uri), typeof(Enumerable), typeof(System.Xml.XmlNode), typeof(System.Data.DataRow), typeof(System.Drawing.Bitmap), typeof(Microsoft.VisualBasic.Strings) }
						.Select(t => (MetadataReference) MetadataReference.CreateFromFile(t.Assembly.Location)).ToArray();
				VisualBasicCompilation compilation = VisualBasicCompilation.Create("E" + Guid.NewGuid().ToString("N"), new SyntaxTree[] { VisualBasicSyntaxTree.ParseText(source) },
					references, new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optionStrict: OptionStrict.Off));
				using (MemoryStream stream = new MemoryStream())
				{
					Microsoft.CodeAnalysis.Emit.EmitResult result = compilation.Emit(stream);
					if (!result.Success)
					{
						CompilerResults results = new CompilerResults(null);
						foreach (Diagnostic d in result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
						{
							var p = d.Location.GetLineSpan().StartLinePosition;
							results.Errors.Add(new CompilerError("", p.Line + 1, p.Character + 1, d.Id, d.GetMessage()));
						}
						throw new CompileException(source, results);
					}
					Type module = Assembly.Load(stream.ToArray()).GetType("E");
					// count must not exceed the functions in source; otherwise GetMethod gives
					// null and CreateDelegate throws. Callers pass the number of blocks used to
					// build the source.
					functions = new Func<object[], object>[count];
					for (int i = 0; i < count; i++)
						functions[i] = (Func<object[], object>) Delegate.CreateDelegate(typeof(Func<object[], object>), module.GetMethod("F" + i));
				}
				return cache[source] = functions;
			}
		}

		protected object Run(string source, Func<object[], object> function, Block block)
		{
			// References are resolved before the try, so resolver failures propagate unwrapped.
			// Only exceptions from the compiled code become a RuntimeException that carries the
			// source.
			object[] values = block.References.Select(Resolve).ToArray();
			try
			{
				return function(values);
			}
			catch (Exception e)
			{
				throw new RuntimeException(source, e);
			}
		}
		#endregion
	}

	/// <summary>Collects the values an expression takes while its resolver previews the tree.</summary>
	public static class PreviewCollection
	{
		/// <summary>
		/// Create saves and restores the outer pair, so nested Create calls on one thread each fill
		/// their own list.
		/// </summary>
		[ThreadStatic] private static Expression active;
		[ThreadStatic] private static ArrayList values;

		public static ArrayList Create(Expression expression)
		{
			Expression outerActive = active;
			ArrayList outerValues = values, list = new ArrayList();
			active = expression;
			values = list;
			try
			{
				if (expression.ExpressionResolver != null)
					expression.ExpressionResolver.Preview();
			}
			finally
			{
				active = outerActive;
				values = outerValues;
			}
			// This runs after the outer state is restored. When there is no resolver, or its
			// Preview evaluated no matching expression, the list holds this single direct value.
			if (list.Count == 0)
				list.Add(expression.Evaluate());
			return list;
		}

		internal static void Add(Expression expression, object value)
		{
			// && binds tighter than ||. The same instance always matches; another expression
			// matches only when its type, its resolver instance and its Text all equal the active
			// one's.
			if (active != null && (expression == active || expression.GetType() == active.GetType()
				&& expression.ExpressionResolver == active.ExpressionResolver && expression.Text == active.Text))
				values.Add(value);
		}
	}
}
