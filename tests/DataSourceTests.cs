/*
 * Checks each kind of data source (XML, ODBC, SQLite files read through MDBDataSource, CSV and
 * XLS) by merging a one-page project and reading the text of each output page with pdftotext.
 * Build replaces the test's project and page on every call, sends the project's messages into a
 * log shared for the whole test, and puts the sample form under a Data node D whose Name field
 * shows the given text. Merge runs the project, fails with the log if no PDF was written, and
 * deletes the PDF, so the next merge starts without one. Db creates a new SQLite file with a
 * three-row people table, plus any extra statements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;
using Mono.Data.Sqlite;
using Xunit;

namespace GarbeNo.Tests
{
	// Merges of Project → OutputDocument(disk) → Data(source) → Page(SampleForm.pdf), checked in the written PDF.
	public class DataSourceTests : IDisposable
	{
		/// <summary>
		/// There is no constructor, so the folder is created here, before any test writes into it.
		/// </summary>
		readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds" + Guid.NewGuid().ToString("N"))).FullName;
		/// <summary>
		/// Shared by every project a test builds; tests clear it where they need a fresh start.
		/// </summary>
		readonly List<Message> log = new List<Message>();
		Project project;
		Page page;

		public void Dispose() { Directory.Delete(dir, true); }

		/// <summary>
		/// Sources take expressions for paths and texts, so literals are wrapped.
		/// </summary>
		static ComplexTextExpression T(string text) { return new ComplexTextExpression { Text = text }; }

		/// <summary>
		/// Its name hides System.IO.File inside this class, which is why the code below spells that
		/// out in full.
		/// </summary>
		string File(string name, string text)
		{
			string path = Path.Combine(dir, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		// One Data node "D" with the source; the page's Name field shows text.
		Data Build(DataSource source, string text, Data inner = null)
		{
			project = new Project { Name = "Project" };
			project.Message += (s, e) => log.Add(e.Message);
			OutputDocument doc = new OutputDocument { Name = "Doc" };
			// Overwriting lets tests that call project.Merge() directly, without deleting the
			// output, merge again.
			doc.Exporter = new DiskExporter { Folder = T(dir), File = T("out.pdf"), OverwriteExistingFiles = true };
			project.Children.Add(doc);
			Data data = new Data { Name = "D" };
			if (source != null)
				data.DataSource = source;
			doc.Children.Add(data);
			string form = Path.Combine(dir, "SampleForm.pdf");
			// The form is copied from the samples assembly's embedded resource only once per
			// folder; later Builds reuse it.
			if (!System.IO.File.Exists(form))
				using (Stream s = typeof(SampleProjects).Assembly.GetManifestResourceStream("GarbeNo.Merge.Samples.en.SampleForm.pdf"))
				using (FileStream f = System.IO.File.Create(form))
					s.CopyTo(f);
			page = new Page(form, 0);
			// With an inner Data node the page goes under it, nesting D → inner → page.
			if (inner != null)
				data.Children.Add(inner);
			(inner ?? data).Children.Add(page);
			((TextBox) page.Children["Name"]).Text.Text = text;
			return data;
		}

		// The text of each page of the written PDF.
		string[] Merge()
		{
			project.Merge();
			string pdf = Path.Combine(dir, "out.pdf");
			// The failure message lists every log entry, so a failed merge shows why.
			Assert.True(System.IO.File.Exists(pdf), string.Join("\n", log.Select(m => m.Severity + ": " + m.Text)));
			// -layout keeps each page's lines as laid out; the path is quoted in case it contains
			// spaces.
			Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
			string text = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			// Deleted so that a later check can't pass on an old file.
			System.IO.File.Delete(pdf);
			// pdftotext ends every page with a form feed, so splitting leaves one empty piece
			// after the last page; dropping it gives one string per page, for example "A\fB\f" →
			// ["A", "B"].
			return text.Split('\f').Take(text.Split('\f').Length - 1).ToArray();
		}

		void Pages(params string[] expected)
		{
			string[] pages = Merge();
			// Page counts must match exactly, but each page only has to contain its expected text.
			Assert.Equal(expected.Length, pages.Length);
			for (int i = 0; i < pages.Length; i++)
				Assert.Contains(expected[i], pages[i]);
		}

		/// <summary>
		/// Matches on severity and on a substring of the message text.
		/// </summary>
		bool Logged(Severity severity, string text) { return log.Any(m => m.Severity == severity && m.Text.Contains(text)); }

		string Db(params string[] sql)
		{
			// A random file name for each call, so every database starts from the same three rows.
			string path = Path.Combine(dir, Path.GetRandomFileName());
			using (SqliteConnection c = new SqliteConnection("Data Source=" + path))
			{
				c.Open();
				// The base table and its rows come first, so extra statements can add to them or
				// delete them.
				foreach (string s in new[] { "CREATE TABLE people (Id INTEGER, Name TEXT)", "INSERT INTO people VALUES (1, 'Anna'), (2, 'Bo'), (3, 'Cy')" }.Concat(sql))
					using (SqliteCommand cmd = new SqliteCommand(s, c))
						cmd.ExecuteNonQuery();
			}
			return path;
		}

		[Fact]
		public void DataSourceXmlFromFileAndNested()
		{
			string xml = File("orders.xml", "<orders><order id='1'><name>Ann</name><line>pen</line><line>ink</line></order><order id='2'><name>Ben</name><line>cup</line></order></orders>");
			// The XPath gives one record per order element; $[D:@id] reads an attribute of that
			// record.
			Data data = Build(new XmlDataSource { Path = T(xml), XPath = new XPathExpression { Text = "/orders/order" } }, "$[D:name] #$[D:@id]");
			Pages("Ann #1", "Ben #2");
			// GetQueries lists a record's child element names plus "#" for the record number; a
			// prefix narrows the list.
			Assert.Equal(new[] { "name", "line", "#" }, data.GetQueries(""));
			Assert.Equal(new[] { "line" }, data.GetQueries("li"));

			// ParentNode context evaluates "line" against D's current order, so L yields one
			// record per line of each order.
			Data lines = new Data { Name = "L", DataSource = new XmlDataSource { ContextNode = ContextNodeType.ParentNode, ParentNodeName = "D", XPath = new XPathExpression { Text = "line" } } };
			// The path is given as a file URI this time, which the source must also accept.
			Build(new XmlDataSource { Path = T(new Uri(xml).AbsoluteUri), XPath = new XPathExpression { Text = "/orders/order" } }, "$[D:name] $[L:.]", lines);
			Pages("Ann pen", "Ann ink", "Ben cup");
		}

		[Fact]
		public void DataSourceOdbcAndMdbWithSQLCommand()
		{
			string db = Db();
			// Needs an ODBC driver registered under the name SQLite3.
			Data data = Build(new OdbcDataSource { ConnectionString = T("Driver=SQLite3;Database=" + db), Command = new SQLExpression { Text = "SELECT Id, Name FROM people ORDER BY Id" } }, "$[D:Id]. $[D:Name]");
			Assert.Equal(new[] { "Id", "Name" }, ((IDbDataSource) data.DataSource).FieldNames);
			Pages("1. Anna", "2. Bo", "3. Cy");

			// MDBDataSource is pointed at the SQLite file and reads the whole people table.
			MDBDataSource mdb = new MDBDataSource { File = T(db), QueryMethod = QueryMethod.Table, Table = "people" };
			data = Build(mdb, "$[D:Name] $[D:#]");
			Assert.Equal(new[] { "people" }, mdb.GetTables());
			Assert.Equal(new[] { "Id", "Name", "#" }, data.GetQueries(null));
			// "#" is the zero-based record number, so the three pages show 0, 1 and 2.
			Pages("Anna 0", "Bo 1", "Cy 2");
			// Written while the records are read; the next merge reads the change.
			data.Children.Add(new SQLCommand { Name = "Up", DataSource = new MDBDataSource { File = T(db) }, Command = new SQLExpression { Text = "UPDATE people SET Name = 'Dan' WHERE Id = $[D:Id] + 1" } });
			Assert.Equal(3, Merge().Length);
			// Each UPDATE reports its affected-row count as a diagnostic message.
			Assert.True(Logged(Severity.Diagnostics, "1 rows affected"));
			Assert.DoesNotContain(log, m => m.Severity == Severity.Error);
			Pages("Anna 0", "Dan 1", "Dan 2");

			// Another file's tables are listed, also after its fields were read.
			mdb.File = T(Db("CREATE TABLE pets (Id INTEGER)"));
			// The new file also holds people, so its fields are Id and Name; reading them first
			// must not leave the old table list in place.
			Assert.Equal(new[] { "Id", "Name" }, mdb.FieldNames);
			Assert.Contains("pets", mdb.GetTables());
		}

		[Fact]
		public void DataSourceCsvAndXls()
		{
			string csv = Path.Combine(dir, "csv");
			Directory.CreateDirectory(csv);
			// The quoted second name contains a comma, which must stay inside one field.
			System.IO.File.WriteAllText(Path.Combine(csv, "people.csv"), "Name,Town\nEva,Oslo\n\"Finn, Jr\",Bergen\n");
			// In SQL the file is named people.csv in brackets, while the table list calls it
			// people#csv.
			CSVDataSource source = new CSVDataSource { Folder = T(csv), QueryMethod = QueryMethod.SQL, Command = new SQLExpression { Text = "SELECT * FROM [people.csv]" } };
			Build(source, "$[D:Name] in $[D:Town]");
			Assert.Equal(new[] { "people#csv" }, source.GetTables());
			Pages("Eva in Oslo", "Finn, Jr in Bergen");
			// Without a header the first line becomes data, and the columns are named F1 and F2.
			Build(new CSVDataSource { Folder = T(csv), Header = false, QueryMethod = QueryMethod.Table, Table = "people#csv" }, "$[D:F1]/$[D:F2]");
			Pages("Name/Town", "Eva/Oslo", "Finn, Jr/Bergen");

			// people.xls is found three folders above the test binaries, under data; its one sheet
			// is the table People$.
			string xls = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/people.xls");
			XLSDataSource workbook = new XLSDataSource { File = T(xls), QueryMethod = QueryMethod.Table, Table = "People$" };
			Build(workbook, "$[D:Name] ($[D:Age])");
			Assert.Equal(new[] { "People$" }, workbook.GetTables());
			Pages("Xena (30)", "Yann (41)", "Zoe (52)");
		}

		[Fact]
		public void DataSourcePagination()
		{
			// The extra insert makes five rows. The expected pages show records grouped two per
			// page (Anna Bo, Cy Di, Ed), with the Name field showing the last record placed and
			// $[P:#] its zero-based position within the page: Bo 1, Di 1, Ed 0.
			Build(new MDBDataSource { File = T(Db("INSERT INTO people VALUES (4, 'Di'), (5, 'Ed')")), QueryMethod = QueryMethod.Table, Table = "people" }, "$[D:Name] $[P:#]");
			Pagination pagination = new Pagination { Name = "P", PageSize = new IntExpression { Text = "2" } };
			MergeNode name = page.Children["Name"];
			// The Name field moves under the Pagination node, which takes its place on the page.
			page.Children.Remove(name);
			pagination.Children.Add(name);
			page.Children.Add(pagination);
			Pages("Bo 1", "Di 1", "Ed 0");
		}

		[Fact]
		public void DataSourceErrors()
		{
			// Deleting every row leaves the table empty, which by default is logged as a warning.
			string db = Db("DELETE FROM people");
			Data data = Build(new MDBDataSource { File = T(db), QueryMethod = QueryMethod.Table, Table = "people" }, "$[D:Name]");
			project.Merge();
			Assert.True(Logged(Severity.Warning, "is empty"));
			log.Clear();
			// With this turned off, an empty source no longer warns.
			data.TreatEmptyAsWarning = false;
			project.Merge();
			Assert.False(Logged(Severity.Warning, "is empty"));

			string xml = File("a.xml", "<a><b>1</b><b>2</b></a>");
			// No element named nope exists under a b element, and the merge logs that as an error.
			Build(new XmlDataSource { Path = T(xml), XPath = new XPathExpression { Text = "/a/b" } }, "$[D:nope]");
			project.Merge();
			Assert.True(Logged(Severity.Error, "'nope' returns an empty node set."));

			// An unknown column in a database source is not an error; it gives empty text, so only
			// the dot follows each name.
			Build(new MDBDataSource { File = T(Db()), QueryMethod = QueryMethod.Table, Table = "people" }, "$[D:Name]$[D:Nope].");
			Pages("Anna.", "Bo.", "Cy.");

			// A null source leaves D without any data source.
			Build(null, "x");
			project.Merge();
			Assert.True(Logged(Severity.Error, "No data source has been defined."));
		}
	}
}
