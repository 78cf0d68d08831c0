using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GarbeNo.PDFMergician.Expressions;
using Xunit;

namespace GarbeNo.Tests
{
	public class ExpressionTests
	{
		// A node named Name whose queries are looked up in Values; FindNode(null) gives the root.
		class Node : IExpressionResolver
		{
			public string Name;
			public Node Parent;
			public Dictionary<string, object> Values = new Dictionary<string, object>();
			public Action OnPreview;
			public IExpressionResolver FindNode(string n)
			{
				for (Node p = this; p != null; p = p.Parent)
					if (n == null ? p.Parent == null : p.Name == n)
						return p;
				return null;
			}
			public Type GetDataType(string q) { return null; }
			public string[] GetNodeNames() { return null; }
			public string[] GetQueries(string n, string q) { return null; }
			public object ResolveQuery(string q) { return Values[q]; }
			public void Preview() { OnPreview(); }
			public void SetDirty() {}
		}

		static Node Tree()
		{
			Node root = new Node { Name = "Project" };
			root.Values["Title"] = "Report";
			Node orders = new Node { Name = "Orders", Parent = root };
			orders.Values["Item[1]/@id"] = 7;
			orders.Values["Total"] = 250;
			return orders;
		}

		static object Eval(Expression e, string text)
		{
			e.ExpressionResolver = Tree();
			e.Text = text;
			return e.Evaluate();
		}

		[Fact]
		public void ReferencesAndVBBlocks()
		{
			Assert.Equal("Report #7", Eval(new ComplexTextExpression(), "$[Title] #$[Orders:Item[1]/@id]"));
			Assert.Equal("Total: 500 EUR", Eval(new SQLExpression(), "Total: {$[Orders:Total] * 2} EUR"));
			Assert.Equal(250, Eval(new SimpleObjectExpression(), "$[Orders:Total]"));
			Assert.Throws<ExpressionResolverException>(() => Eval(new ComplexTextExpression(), "$[Nowhere:x]"));
		}

		[Fact]
		public void CompileAndRunTimeErrors()
		{
			CompileException c = Assert.Throws<CompileException>(() => Eval(new ComplexTextExpression(), "{1 +* 2}"));
			Assert.Contains("1 +* 2", c.VB);
			Assert.NotEmpty(c.Results.Errors);
			Assert.NotEmpty(((CompilerError) c.Results.Errors[0]).ErrorText);
			RuntimeException r = Assert.Throws<RuntimeException>(() => Eval(new VBExpression(), "$[Orders:Total] \\ 0"));
			Assert.IsType<DivideByZeroException>(r.Exception);
			Assert.Contains("refs(0)", r.VB);
		}

		[Fact]
		public void BooleanAndInt()
		{
			Assert.Equal(true, Eval(new BooleanExpression(), "True"));
			Assert.Equal(false, Eval(new BooleanExpression(), "$[Orders:Total] > 300"));
			Assert.Equal(false, Eval(new BooleanExpression(), ""));
			Assert.Equal(12, Eval(new IntExpression(), "12"));
			Assert.Equal(251, Eval(new IntExpression(), "$[Orders:Total] + 1"));
			Assert.Null(Eval(new IntExpression(), ""));
		}

		[Fact]
		public void PreviewCollectsValuesOfTheWalk()
		{
			Node orders = Tree();
			ComplexTextExpression e = new ComplexTextExpression(orders) { Text = "#$[Orders:Total]" };
			orders.OnPreview = () => { e.Evaluate(); orders.Values["Total"] = 9; e.Evaluate(); };
			Assert.Equal(new object[] { "#250", "#9" }, PreviewCollection.Create(e).ToArray());
		}

		[Fact]
		public void XmlRoundTripKeepsText()
		{
			XmlSerializer s = new XmlSerializer(typeof(SQLExpression));
			StringWriter w = new StringWriter();
			s.Serialize(w, new SQLExpression(Tree()) { Text = "SELECT * FROM t WHERE id = {$[Orders:Total]}" });
			SQLExpression back = (SQLExpression) s.Deserialize(new StringReader(w.ToString()));
			Assert.Equal("SELECT * FROM t WHERE id = {$[Orders:Total]}", back.Text);
			Assert.Null(back.ExpressionResolver);
		}
	}
}
