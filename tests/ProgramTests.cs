/*
 * Drives the main window as a user would, through its menus, tree and working areas. Non-public
 * handlers are called by reflection where no real input is sent. Open preloads the node controls,
 * builds MainForm for an edition, shows it and opens a copy of the sample project in dir. Merge
 * pumps messages until merging stops and returns the log lines; Pages extracts the text of
 * Output/Customers.pdf with pdftotext and deletes the file, so each Merge is judged on its own
 * output. The "UI" collection keeps these tests from running alongside the other window tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarbeNo.Merge;
using GarbeNo.PDFMergician.Controls;
using GarbeNo.PDFMergician.Core;
using Xunit;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace GarbeNo.Tests
{
	// The main window as Main builds it, on the sample project copied into a fresh folder.
	[Collection("UI")]
	public class ProgramTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		MainForm form;

		void Open(Edition edition = Edition.PDFMergician)
		{
			NodeTypeDescriptors.PreloadControls();
			form = new MainForm(edition);
			form.Show();
			form.OpenSample(dir);
			Application.DoEvents();
		}

		/// <summary>
		/// Disposing a form disposes its child controls, so the shared working area is detached
		/// first to keep it alive for the next window.
		/// </summary>
		public void Dispose()
		{
			// The working areas are shared by every window: take the shown one out first.
			if (form.WorkingArea != null)
				form.WorkingArea.Parent.Controls.Clear();
			form.Dispose();
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Depth-first search from the project; returns the first node with that name in preorder,
		/// or null.
		/// </summary>
		MergeNode Node(string name, MergeNode n = null)
		{
			n = n ?? form.Project;
			return n.Name == name ? n : n.Children.Cast<MergeNode>().Select(c => Node(name, c)).FirstOrDefault(c => c != null);
		}

		static string Tree(MergeNode n)
		{
			// Renders the whole tree as nested "Type Name(children)" text, so two trees compare as
			// one string.
			return n.GetType().Name + " " + n.Name + "(" + string.Join(",", n.Children.Cast<MergeNode>().Select(Tree)) + ")";
		}

		static IEnumerable<Control> All(Control c)
		{
			// Every descendant control, depth-first, each before its own children.
			return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		T Find<T>(string name = null) where T : Control
		{
			// Matches on Name or Text, or takes the first of the type when no name is given; First
			// throws if nothing matches.
			return All(form.WorkingArea).OfType<T>().First(c => name == null || c.Name == name || c.Text == name);
		}

		MenuItem Menu(string text, MenuItem menu = null)
		{
			// Matches the exact menu text, & accelerator included, at top level or inside the
			// given menu.
			return (menu == null ? form.Menu.MenuItems : menu.MenuItems).Cast<MenuItem>().First(i => i.Text == text);
		}

		// The Add submenu as its Popup builds it for the selected node.
		string[] Offered()
		{
			MenuItem add = Menu("&Add", Menu("&Node"));
			// Raising Popup fills the submenu just as opening it would, so the items reflect the
			// node selected at that moment.
			typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(add, new object[] { EventArgs.Empty });
			return add.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray();
		}

		string[] Merge()
		{
			// Polls up to 3000 times at 10 ms, about 30 s, pumping messages so work posted to the
			// UI thread runs; a last DoEvents flushes what the end of the merge posted.
			form.Merge();
			for (int i = 0; i < 3000 && form.Merging; i++)
			{
				Thread.Sleep(10);
				Application.DoEvents();
			}
			Application.DoEvents();
			return form.Log.Items.Cast<string>().ToArray();
		}

		// The text of each page of the written PDF.
		string[] Pages()
		{
			string pdf = Path.Combine(dir, "Output", "Customers.pdf");
			if (!File.Exists(pdf))
				return new string[0];
			// "-" makes pdftotext write to standard output; the path is quoted in case it holds
			// spaces.
			Process p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
			string text = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			File.Delete(pdf);
			// pdftotext ends each page with a form feed, so "A\fB\fC\f" splits into A, B, C and an
			// empty tail; the Reverse–Skip–Reverse drops that tail, leaving three pages.
			return text.Split('\f').Reverse().Skip(1).Reverse().ToArray();
		}

		[Fact]
		public void SelectedFieldShowsItsAreaAndAddOffersOnlyAllowedChildren()
		{
			Open();
			MergeNode name = Node("Name");
			form.TreeView.SelectedMergeNode = name;
			Assert.Same(name, Assert.IsType<PageFieldWorkingArea>(form.WorkingArea).MergeNode);
			// A field node may have no children, so Add offers only "(none)".
			Assert.Equal(new[] { "(none)" }, Offered());
			form.TreeView.SelectedMergeNode = form.Project;
			string[] offered = Offered();
			Assert.Contains("OutputDocument", offered);
			Assert.DoesNotContain("TextBox", offered);
		}

		[Fact]
		public void SavedAsAndReopenedGivesTheSameTree()
		{
			Open();
			form.TreeView.SelectedMergeNode = Node("Signature");
			// Deleting Signature first makes the saved tree differ from the sample, so the
			// reopened file is what is compared, not the sample on disk.
			Menu("&Delete", Menu("&Node")).PerformClick();
			string tree = Tree(form.Project);
			Assert.DoesNotContain("Signature", tree);
			string path = Path.Combine(dir, "Saved.pmf");
			form.SaveAs(path);
			form.NewProject();
			form.Open(path);
			Assert.Equal(tree, Tree(form.Project));
		}

		[Fact]
		public void SampleMergesThroughTheExporterPickedInItsWorkingArea()
		{
			// This first merge also shows that the copied sample project merges.
			Open();
			Assert.Contains(Merge(), l => l.StartsWith("Diagnostics: Successfully wrote document"));
			Assert.Equal(3, Pages().Length);
			form.TreeView.SelectedMergeNode = Node("Customers");
			// Switching the Customers exporter to the first type in the list makes the next merge
			// fail for a missing SMTP server, so no file is written.
			Find<ComboBox>("cbTypes").SelectedIndex = 0;
			Assert.Contains("Error: Property 'SMTP server' has not been specified.", Merge());
			Assert.Empty(Pages());
		}

		[Fact]
		public void DataNodeConfiguredInItsSettingsMergesFromThatSource()
		{
			Open();
			form.TreeView.SelectedMergeNode = Node("Customer");
			// PDFMergician shows the full picker; the express edition's is the next test.
			Assert.True(Find<SelectFullDataTypeControl>().Visible);
			Assert.False(Find<SelectExpressDataTypeControl>().Visible);
			Find<RadioButton>("XLS (Excel spreadsheet)").Checked = true;
			// The spreadsheet is reached from the test binaries' folder through a relative path.
			Find<System.Windows.Forms.TextBox>("path").Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/people.xls");
			Find<RadioButton>("selectTable").Checked = true;
			Find<Button>("refreshTables").PerformClick();
			ComboBox tables = Find<ComboBox>("tablesList");
			tables.SelectedItem = "People$";
			// SelectionChangeCommitted is raised only by user changes, not by setting SelectedItem
			// in code, so its handler is invoked directly.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tables, new object[] { EventArgs.Empty });
			Merge();
			string[] names = { "Xena", "Yann", "Zoe" };
			// Each page maps to the first name it contains; the order has to match the spreadsheet
			// rows.
			Assert.Equal(names, Pages().Select(p => names.FirstOrDefault(p.Contains)));
		}

		[Fact]
		public void ExpressEditionShowsTheExpressPickerAndReadsAFolderOfTextFiles()
		{
			Open(Edition.VisualMerge);
			form.TreeView.SelectedMergeNode = Node("Customer");
			Assert.True(Find<SelectExpressDataTypeControl>().Visible);
			Assert.False(Find<SelectFullDataTypeControl>().Visible);
			string csv = Directory.CreateDirectory(Path.Combine(dir, "csv")).FullName;
			File.WriteAllText(Path.Combine(csv, "people.csv"), "Name,Member,Country,Size\nAda,yes,NO,S\nBea,no,SE,M\n");
			Find<ComboBox>("cbTypes").SelectedIndex = 2;
			Find<System.Windows.Forms.TextBox>("path").Text = csv;
			Find<RadioButton>("selectTable").Checked = true;
			Find<Button>("refreshTables").PerformClick();
			ComboBox tables = Find<ComboBox>("tablesList");
			// The table for people.csv is listed as "people#csv", with the dot of its file name
			// shown as '#'.
			tables.SelectedItem = "people#csv";
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tables, new object[] { EventArgs.Empty });
			Merge();
			string[] names = { "Ada", "Bea" };
			Assert.Equal(names, Pages().Select(p => names.FirstOrDefault(p.Contains)));
		}

		[Fact]
		public void PageDroppedOnAnotherNodeMovesThere()
		{
			Open();
			MergeTreeView tree = form.TreeView;
			Assert.True(tree.AllowDrop);
			TreeNode customers = tree.Nodes[0].Nodes[0];
			// The dragged node is the one below Customer, which the assertion shows to be Form.
			DataObject data = new DataObject(customers.Nodes[0].Nodes[0]);
			customers.EnsureVisible();
			// The cursor is put on the middle of the Customers row, the drop target; the
			// DragEventArgs below carry no position of their own.
			Cursor.Position = tree.PointToScreen(new Point(customers.Bounds.Left + 4, customers.Bounds.Top + customers.Bounds.Height / 2));
			// DragOver comes before DragDrop, as in a real drag; both carry Move as the allowed
			// and chosen effect.
			foreach (string handler in new[] { "OnDragOver", "OnDragDrop" })
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
			// Once Form sits directly under Customers and no longer under the data node, the merge
			// writes a single page.
			Assert.Same(Node("Customers"), Node("Form").Parent);
			Merge();
			Assert.Single(Pages());
		}

		[Fact]
		public void PageSettingsHandTheChosenPageIndexToThePage()
		{
			Open();
			// The form on the second page, behind a cover page that says "Cover".
			iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(Path.Combine(dir, "SampleForm.pdf"));
			using (FileStream output = File.Create(Path.Combine(dir, "Form2.pdf")))
			{
				iTextSharp.text.pdf.PdfStamper stamper = new iTextSharp.text.pdf.PdfStamper(reader, output);
				stamper.InsertPage(1, reader.GetPageSize(1));
				iTextSharp.text.pdf.ColumnText.ShowTextAligned(stamper.GetOverContent(1), 0, new iTextSharp.text.Phrase("Cover"), 100, 700, 0);
				stamper.Close();
			}
			((Page) Node("Form")).Path.Text = "$[PROJECTFOLDER]/Form2.pdf";
			form.TreeView.SelectedMergeNode = Node("Form");
			// PerformClick below blocks in the modal dialog's message loop; the timer ticks inside
			// that loop, stops itself so it fires once, picks the second page in the last opened
			// form and closes it.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
			timer.Tick += delegate
			{
				timer.Stop();
				Form dialog = Application.OpenForms.Cast<Form>().Last();
				All(dialog).OfType<ComboBox>().First(c => c.Name == "pageIndex").SelectedIndex = 1;
				dialog.Close();
			};
			timer.Start();
			Menu("Page &Settings...", Menu("&Node")).PerformClick();
			Merge();
			string[] pages = Pages();
			// Three pages without "Cover" show the merge used the chosen page and not the first.
			Assert.Equal(3, pages.Length);
			Assert.DoesNotContain(pages, p => p.Contains("Cover"));
		}

		[Fact]
		public void CheckComboAndListBoxFieldsShowTheirDataAndAdvancedTabs()
		{
			Open();
			foreach (string name in new[] { "Member", "Country", "Colour" })
			{
				form.TreeView.SelectedMergeNode = Node(name);
				System.Windows.Forms.TabControl tabs = Find<System.Windows.Forms.TabControl>("tabControl");
				// The first tab holds the plain area; the second is a working area bound to the
				// same node.
				Assert.IsType<SimpleWorkingArea>(tabs.TabPages[0].Controls[0]);
				Assert.Same(Node(name), ((WorkingArea) tabs.TabPages[1].Controls[0]).MergeNode);
			}
			// The check box's Advanced tab edits its check expression: here, checked for non-members.
			form.TreeView.SelectedMergeNode = Node("Member");
			Find<ExpressionControl>().Text = "$[Customer:Member] = \"no\"";
			form.TreeView.SelectedMergeNode = Node("Country");
			Find<System.Windows.Forms.TabControl>("tabControl").SelectedIndex = 1;
			// The option panel shows once the combo box's second tab is selected.
			Assert.True(Find<HeaderPanel>("optionPanel").Visible);
			Merge();
			// One flag per page: the check mark glyph appears only on the page of the single
			// non-member.
			Assert.Equal(new[] { false, true, false }, Pages().Select(p => p.Contains("\u2714")));
		}
	}
}
