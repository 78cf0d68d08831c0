/*
 * Runs whole merges of the bundled sample project and of small projects built in code, then reads
 * the written Output/Customers.pdf with iTextSharp's PdfReader or pdftotext. Each test gets a
 * fresh copy of the samples in its own temporary folder. Merge subscribes to the project's Message
 * event and returns only the error texts joined by newlines, so an empty string means a merge
 * without errors. Form points the sample's Data node at one customer record before a merge. Other
 * tests cover signing with a key store made during the test, saving and loading, parameter types
 * and logged error paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Core;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace GarbeNo.Tests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so the constructor and Dispose bracket every
	/// test.
	/// </summary>
	public class CoreTests : IDisposable
	{
		// The bundled sample (Sample.pmf, Customers.xml, SampleForm.pdf), copied to a new folder for each test.
		readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public CoreTests() { SampleProjects.Copy(dir); }

		public void Dispose() { Directory.Delete(dir, true); }

		// Customers/Customer/Form in the sample, its Data node reading only the given record.
		static Page Form(Project p, int record)
		{
			// Follows the first child at each level, Project → OutputDocument → Data → Page; the
			// page's Parent is the Data node whose XPath is replaced.
			Page page = (Page) p.Children[0].Children[0].Children[0];
			((XmlDataSource) ((Data) page.Parent).DataSource).XPath.Text = "/Customers/Customer[" + record + "]";
			return page;
		}

		static string Merge(Project p)
		{
			List<Message> log = new List<Message>();
			// Subscribed before Merge, so every message raised during the merge ends up in log.
			p.Message += (s, e) => log.Add(e.Message);
			p.Merge();
			// Warnings and diagnostics are dropped; only Severity.Error texts count as failures.
			return string.Join("\n", log.Where(m => m.Severity == Severity.Error).Select(m => m.Text));
		}

		PdfReader Output()
		{
			return new PdfReader(Path.Combine(dir, "Output", "Customers.pdf"));
		}

		[Fact]
		public void SampleMergesFlattenedWithTheNoticeOnEveryPage()
		{
			Project p = Project.Load(Path.Combine(dir, "Sample.pmf"));
			Assert.Equal("", Merge(p));
			PdfReader r = Output();
			// Three customer records give three pages, and flattening leaves no form fields
			// behind.
			Assert.Equal(3, r.NumberOfPages);
			Assert.Empty(r.AcroFields.Fields);
			// Each page's raw content stream is scanned as ASCII for the notice written as a PDF
			// string literal in parentheses.
			for (int i = 1; i <= 3; i++)
				Assert.Contains("(www.merge-vendor.example)", Encoding.ASCII.GetString(r.GetPageContent(i)));
			// Requires pdftotext on PATH; -f 2 -l 2 extracts only page 2, the second customer, and
			// "-" sends the text to standard output.
			Process t = Process.Start(new ProcessStartInfo("pdftotext", "-f 2 -l 2 " + Path.Combine(dir, "Output", "Customers.pdf") + " -") { RedirectStandardOutput = true, UseShellExecute = false });
			string text = t.StandardOutput.ReadToEnd();
			Assert.Contains("Sven Svensson", text);
			Assert.Contains("Sweden", text);
		}

		[Fact]
		public void EditableFieldsHoldTheirValues()
		{
			Project p = Project.Load(Path.Combine(dir, "Sample.pmf"));
			Page page = Form(p, 2);
			// Unflattened fields stay form fields, so their merged values can be read back through
			// AcroFields.
			foreach (Field f in page.Children)
				f.Flatten = false;
			RadioButton size = (RadioButton) page.Children["Size"];
			// With Boolean binding, the option whose expression is True becomes the selection, so
			// Size reads back as "S".
			size.BindingMethod = BindingMethod.Boolean;
			((Option) size.Children["S"]).SelectedExpression.Text = "True";
			PushButton go = new PushButton("Go");
			page.Children.Add(go);
			GarbeNo.PDFMergician.Core.Widget w = go.AddWidget();
			w.X = 300; w.Y = 700; w.Width = 80; w.Height = 20;
			// A new caption marks the project dirty, as a new image does.
			bool? dirty = null;
			p.Dirty += (s, e) => dirty = e.Dirty;
			// Cleared first, so a Dirty event can only come from the caption change below.
			p.IsDirty = false;
			// The caption mixes text with a field reference; record 2 has Country "SE", so the
			// caption becomes "Go SE".
			go.Text = new GarbeNo.PDFMergician.Expressions.ComplexTextExpression { Text = "Go $[Customer:Country]" };
			Assert.True(dirty);
			go.Flatten = false;
			Assert.Equal("", Merge(p));
			AcroFields af = Output().AcroFields;
			Assert.Equal("Sven Svensson", af.GetField("Name"));
			Assert.Equal("Off", af.GetField("Member"));
			Assert.Equal("SE", af.GetField("Country"));
			Assert.Equal("S", af.GetField("Size"));
			Assert.NotNull(af.GetFieldItem("Colour"));
			// A button's caption sits in its widget's MK dictionary under the CA key.
			Assert.Equal("Go SE", af.GetFieldItem("Go").GetWidget(0).GetAsDict(PdfName.Mk).GetAsString(PdfName.CA).ToUnicodeString());
		}

		[Fact]
		public void LoopAndConditionalGiveThePageCount()
		{
			string file = Path.Combine(dir, "Loop.pmf");
			// L runs L:# from 1 to 3, and the conditional drops the page when L:# is 2, so
			// iterations 1 and 3 give two pages; &lt;&gt; is the XML-escaped <> operator.
			File.WriteAllText(file, @"<Project xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><Name>P</Name><Children>
<anyType xsi:type='OutputDocument'><Name>D</Name><Children><anyType xsi:type='Loop'><Name>L</Name><Children>
<anyType xsi:type='Conditional'><Name>C</Name><Children><anyType xsi:type='Page'><Name>F</Name>
<Path><Text>$[PROJECTFOLDER]/SampleForm.pdf</Text></Path><PageIndex>0</PageIndex></anyType></Children>
<ConditionExpression><Text>$[L:#] &lt;&gt; 2</Text></ConditionExpression></anyType></Children>
<Start><Text>1</Text></Start><End><Text>3</Text></End></anyType></Children>
<Exporter xsi:type='DiskExporter'><Folder><Text>$[PROJECTFOLDER]/Output</Text></Folder><File><Text>Customers.pdf</Text></File></Exporter>
</anyType></Children></Project>");
			Assert.Equal("", Merge(Project.Load(file)));
			Assert.Equal(2, Output().NumberOfPages);
		}

		[Fact]
		public void SignedFieldVerifies()
		{
			string store = Path.Combine(dir, "key.p12");
			// A 1024-bit RSA key and a self-signed certificate valid from a day before to a day
			// after the run, made only for this test.
			RsaKeyPairGenerator g = new RsaKeyPairGenerator();
			g.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
			AsymmetricCipherKeyPair k = g.GenerateKeyPair();
			X509V3CertificateGenerator c = new X509V3CertificateGenerator();
			c.SetSerialNumber(BigInteger.One);
			c.SetIssuerDN(new X509Name("CN=Test"));
			c.SetSubjectDN(new X509Name("CN=Test"));
			c.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			c.SetNotAfter(DateTime.UtcNow.AddDays(1));
			c.SetPublicKey(k.Public);
			Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
			// The store holds one key entry, alias "key" with a one-certificate chain, and is
			// saved with the password "pw".
			p12.SetKeyEntry("key", new AsymmetricKeyEntry(k.Private), new[] { new X509CertificateEntry(c.Generate(new Asn1SignatureFactory("SHA256WITHRSA", k.Private))) });
			using (FileStream f = File.Create(store))
				p12.Save(f, "pw".ToCharArray(), new SecureRandom());

			Project p = Project.Load(Path.Combine(dir, "Sample.pmf"));
			Signature s = (Signature) Form(p, 1).Children["Signature"];
			s.Flatten = false;
			s.Sign.Text = "True";
			// KeyStore takes the file path and KeyStorePassword the password used when saving it.
			s.KeyStore.Text = store;
			s.KeyStorePassword.Text = "pw";
			s.Reason.Text = "Approved";
			Assert.Equal("", Merge(p));
			AcroFields af = Output().AcroFields;
			Assert.Equal(new[] { "Signature" }, af.GetSignatureNames().ToArray());
			// The signature must exist under the field's name, and its digest must match the
			// signed byte ranges.
			Assert.True(af.VerifySignature("Signature").Verify());
		}

		[Fact]
		public void EvaluationCopyRoundTrips()
		{
			string file = Path.Combine(dir, "P.pmf");
			// SaveAs on a bare project writes the N/a signature element, and Load reads that back
			// as IsEvaluation.
			new Project { Name = "P" }.SaveAs(file);
			Assert.Contains("<Signature>N/a</Signature>", File.ReadAllText(file));
			Assert.True(Project.Load(file).IsEvaluation);
		}

		[Fact]
		public void ParameterDataTypesAreTheTypesOfTheirValues()
		{
			Project p = new Project { Name = "P" };
			// number maps to long and fractional to double.
			p.Parameters.Add(new Parameter { Name = "N", Type = ParameterType.number, Value = "2" });
			p.Parameters.Add(new Parameter { Name = "F", Type = ParameterType.fractional, Value = "2.5" });
			Assert.Equal(typeof(long), p.GetDataType("N"));
			Assert.Equal(typeof(double), p.GetDataType("F"));
		}

		[Fact]
		public void ErrorPathsAreLogged()
		{
			Project p = new Project { Name = "P" };
			p.Children.Add(new Data { Name = "D" });
			// A tree with a Data node but no OutputDocument gives exactly this one error text.
			Assert.Equal("Project tree contains no output document.", Merge(p));

			p = new Project { Name = "P" };
			// A required parameter that was never set, plus a command whose exit code is checked:
			// "false" exits with 1. Both errors must show up in one merge.
			p.Parameters.Add(new Parameter { Name = "Who", Required = true });
			Command c = new Command { Name = "C", CheckExitCode = true };
			c.FileName.Text = "false";
			p.Children.Add(c);
			p.Children.Add(new OutputDocument { Name = "D" });
			string errors = Merge(p);
			Assert.Contains("Required parameter Who has not been set.", errors);
			Assert.Contains("Command 'false' with arguments '' has an invalid exit code 1", errors);
		}
	}
}
