/*
 * Evaluates each expression kind against the small tree Tree builds: a project with parameter
 * Title set to "Report", a data node Orders reading an XML file and sitting on its first Order,
 * and a text box under it that resolves references. $[Node:path] reads a node, with the path after
 * the colon evaluated on the current record, and braces hold VB code. The failure tests check that
 * compile and run errors carry the generated VB.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;
using Xunit;

namespace GarbeNo.Tests
{
	public class ExpressionTests
	{
		// Project (parameter Title) > Data Orders (an XML file, on its first record) > TextBox Box.
		static readonly string xml = Path.GetTempFileName();

		static TextBox Tree()
		{
			File.WriteAllText(xml, "<Orders><Order><Item id='7'/><Total>250</Total></Order><Order><Total>9</Total></Order></Orders>");
			Project project = new Project { Name = "Project" };
			Parameter title = new Parameter { Name = "Title" };
			project.Parameters.Add(title);
			title.Value = "Report";
			Data orders = new Data { Name = "Orders" };
			project.Children.Add(orders);
			XmlDataSource source = new XmlDataSource();
			orders.DataSource = source;
			source.Path.Text = xml;
			source.XPath.Text = "/Orders/Order";
			TextBox box = new TextBox("Box");
			orders.Children.Add(box);
			// Reset followed by one Next leaves the source on the first Order, whose Total is 250.
			source.Reset();
			source.Next();
			return box;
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
			// 250 × 2 gives 500 inside the braces.
			Assert.Equal("Total: 500 EUR", Eval(new SQLExpression(), "Total: {$[Orders:Total] * 2} EUR"));
			// XPath number() yields a double, so the result is 250.0 and not the text "250".
			Assert.Equal(250.0, Eval(new SimpleObjectExpression(), "$[Orders:number(Total)]"));
			Assert.Throws<ExpressionResolverException>(() => Eval(new ComplexTextExpression(), "$[Nowhere:x]"));
		}

		[Fact]
		public void CompileAndRunTimeErrors()
		{
			CompileException c = Assert.Throws<CompileException>(() => Eval(new ComplexTextExpression(), "{1 +* 2}"));
			Assert.Contains("1 +* 2", c.VB);
			Assert.NotEmpty(c.Results.Errors);
			Assert.NotEmpty(((CompilerError) c.Results.Errors[0]).ErrorText);
			// Backslash is VB integer division, so 250 \ 0 throws DivideByZeroException; the
			// generated VB reads the reference as refs(0).
			RuntimeException r = Assert.Throws<RuntimeException>(() => Eval(new VBExpression(), "$[Orders:Total] \\ 0"));
			Assert.IsType<DivideByZeroException>(r.Exception);
			Assert.Contains("refs(0)", r.VB);
		}

		[Fact]
		public void BooleanAndInt()
		{
			Assert.Equal(true, Eval(new BooleanExpression(), "True"));
			Assert.Equal(false, Eval(new BooleanExpression(), "$[Orders:Total] > 300"));
			// Empty text gives false for a boolean but null for an int.
			Assert.Equal(false, Eval(new BooleanExpression(), ""));
			Assert.Equal(12, Eval(new IntExpression(), "12"));
			Assert.Equal(251, Eval(new IntExpression(), "$[Orders:Total] + 1"));
			Assert.Null(Eval(new IntExpression(), ""));
		}

		[Fact]
		public void PreviewCollectsValuesOfTheWalk()
		{
			TextBox box = Tree();
			box.Text.Text = "#$[Orders:Total]";
			// The preview walks every record, giving one value for each: Totals 250 and 9.
			Assert.Equal(new object[] { "#250", "#9" }, PreviewCollection.Create(box.Text).ToArray());
		}
	}
}
