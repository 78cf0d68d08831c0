/*
 * Concrete expression kinds, each overriding evaluate() on top of Expression's parsing, compiling
 * and resolving helpers. ComplexTextExpression and its subclasses build a string from literals,
 * references and {...} blocks. VBExpression treats its whole text as one VB expression, and
 * BooleanExpression and IntExpression first try a plain literal before converting that VB result.
 * SimpleObjectExpression handles references and text without VB, and its image and stream
 * subclasses turn the value into a Bitmap or a Stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.CompilerServices;

namespace GarbeNo.PDFMergician.Expressions
{
	/// <summary>Literal text with $[...] references and {...} VB blocks substituted; gives a string.</summary>
	public class ComplexTextExpression : Expression
	{
		public ComplexTextExpression() {}
		public ComplexTextExpression(IExpressionResolver resolver) : base(resolver) {}

		protected override object evaluate()
		{
			List<object> parts = Parse(Text, true);
			List<Block> blocks = parts.OfType<Block>().ToList();
			string source = Source(blocks);
			// All blocks go into one module, which is compiled once and cached. With no blocks,
			// Compile is skipped, so functions stays null but is never indexed.
			Func<object[], object>[] functions = blocks.Count > 0 ? Compile(source, blocks.Count) : null;
			StringBuilder result = new StringBuilder();
			foreach (object part in parts)
			{
				// For "Sum: $[Total] ({$[n] * 2})" the parts are "Sum: ", a Reference, " (", a
				// Block and ")". A block's function index is its position in blocks, and null
				// values append as empty text.
				if (part is Reference)
					result.Append(Convert.ToString(Resolve((Reference) part)));
				else if (part is Block)
					result.Append(Convert.ToString(Run(source, functions[blocks.IndexOf((Block) part)], (Block) part)));
				else
					result.Append(part);
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Adds no behaviour to ComplexTextExpression; only the type differs.
	/// </summary>
	public class SQLExpression : ComplexTextExpression
	{
		public SQLExpression() {}
		public SQLExpression(IExpressionResolver resolver) : base(resolver) {}
	}

	public class XPathExpression : ComplexTextExpression
	{
		public XPathExpression() {}
		public XPathExpression(IExpressionResolver resolver) : base(resolver) {}
		public XPathExpression(IExpressionResolver resolver, string text) : base(resolver)
		{
			// Text is set through the property after the base constructor has stored the resolver,
			// so non-empty text marks that resolver dirty.
			Text = text;
		}
	}

	/// <summary>The whole text is one VB expression; empty text gives null.</summary>
	public class VBExpression : Expression
	{
		public VBExpression() {}
		protected VBExpression(IExpressionResolver resolver) : base(resolver) {}

		protected override object evaluate()
		{
			if (Text.Trim().Length == 0)
				return null;
			Block block = new Block(Text);
			// A text that is a single reference, such as " $[Node:x] ", returns the resolved
			// object with its own type and skips compilation.
			if (block.References.Count == 1 && block.Code.Trim() == "refs(0)")
				return Resolve(block.References[0]);
			string source = Source(new Block[] { block });
			return Run(source, Compile(source, 1)[0], block);
		}
	}

	/// <summary>A VB condition; empty text gives false.</summary>
	public class BooleanExpression : VBExpression
	{
		public BooleanExpression() {}
		public BooleanExpression(IExpressionResolver resolver) : base(resolver) {}

		protected override object evaluate()
		{
			bool value;
			// bool.TryParse accepts "true" or "False" in any case without compiling. Otherwise the
			// VB result is converted, with null giving false, and a failed conversion is thrown as
			// is, not as RuntimeException.
			return bool.TryParse(Text.Trim(), out value) ? value : Conversions.ToBoolean(base.evaluate());
		}
	}

	/// <summary>A VB integer; empty text gives null.</summary>
	public class IntExpression : VBExpression
	{
		public IntExpression() {}
		public IntExpression(IExpressionResolver resolver) : base(resolver) {}

		protected override object evaluate()
		{
			int value;
			if (int.TryParse(Text.Trim(), out value))
				return value;
			object result = base.evaluate();
			// Conversions.ToInteger rounds half to even, so 2.5 gives 2 and 3.5 gives 4. An
			// out-of-range value throws OverflowException outside Run.
			return result == null ? null : (object) Conversions.ToInteger(result);
		}
	}

	/// <summary>References and literal text only: one reference gives its object as it is, anything else a string.</summary>
	public class SimpleObjectExpression : Expression
	{
		protected override object evaluate()
		{
			List<object> parts = Parse(Text, false);
			// Empty text gives no parts and so null, while whitespace alone stays a literal and
			// comes back as that string. "$[a]$[b]" has two parts and yields concatenated strings.
			if (parts.Count == 0)
				return null;
			if (parts.Count == 1 && parts[0] is Reference)
				return Resolve((Reference) parts[0]);
			return string.Concat(parts.Select(p => p is Reference ? Convert.ToString(Resolve((Reference) p)) : p));
		}
	}

	/// <summary>A Bitmap from a path, bytes or an image.</summary>
	public class SimpleImageExpression : SimpleObjectExpression
	{
		protected override object evaluate()
		{
			object value = base.evaluate();
			if (value is string)
				return ((string) value).Length == 0 ? null : new Bitmap((string) value);
			if (value is byte[])
				return new Bitmap(new MemoryStream((byte[]) value));
			// An Image is copied into a new Bitmap rather than returned itself; null or any other
			// type, including a Stream, gives null.
			return value is Image ? new Bitmap((Image) value) : null;
		}
	}

	/// <summary>A Stream from a path, bytes or an image (as PNG).</summary>
	public class SimpleStreamExpression : SimpleObjectExpression
	{
		protected override object evaluate()
		{
			object value = base.evaluate();
			if (value is string)
				return ((string) value).Length == 0 ? null : File.OpenRead((string) value);
			if (value is byte[])
				return new MemoryStream((byte[]) value);
			if (value is Image)
			{
				MemoryStream stream = new MemoryStream();
				((Image) value).Save(stream, ImageFormat.Png);
				// Rewound so that readers start at the PNG header.
				stream.Position = 0;
				return stream;
			}
			// A Stream passes through as itself, and anything else gives null.
			return value as Stream;
		}
	}
}
