/*
 * Builds a small project tree for each test (Project "Project" holding OutputDocument "Doc", plus
 * a Page on page 0 of a copied SampleForm.pdf) and checks how the designer's controls read and
 * change it. The constructor copies the samples into a unique temporary folder and attaches the
 * document; each test then hangs the page where it needs it, often under a Data node. Controls are
 * docked into the test's form and shown, and Application.DoEvents pumps pending messages so
 * handlers run before the asserts. Private members are reached by reflection with the Private
 * flags, and Dispose closes the form and deletes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Controls;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;
using Xunit;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using TextBox = GarbeNo.PDFMergician.Core.TextBox;

namespace GarbeNo.Tests
{
	// The designer's controls as the program joins them, on a form under Xvfb.
	[Collection("UI")]
	public class ControlsTests : IDisposable
	{
		/// <summary>
		/// Binding flags for the reflection calls that read private instance fields and call
		/// private or protected instance methods of the controls.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// A GUID without hyphens gives each test instance its own folder, so tests don't share
		/// copied samples or written CSV files.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		readonly Form form = new Form { Size = new Size(900, 700) };
		readonly Project project = new Project { Name = "Project" };
		readonly OutputDocument doc = new OutputDocument { Name = "Doc" };
		/// <summary>
		/// Set in the constructor but given no parent there; each test adds it under the node it
		/// needs.
		/// </summary>
		readonly Page page;

		public ControlsTests()
		{
			SampleProjects.Copy(dir);
			// Page index 0 of the copied form; its children are looked up later by field name,
			// such as "Name" and "Colour".
			page = new Page(Path.Combine(dir, "SampleForm.pdf"), 0);
			project.Children.Add(doc);
		}

		public void Dispose()
		{
			form.Dispose();
			// Recursive delete also removes the CSV files some tests write into the folder.
			Directory.Delete(dir, true);
		}

		void Show(Control control)
		{
			// Filling the form gives the control a real size before it lays out; DoEvents then
			// lets its load and layout handlers run.
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
		}

		[Fact]
		public void EachRegisteredNodeTypeGetsItsWorkingArea()
		{
			// Collects one entry per NodeTypeDescriptorAttribute found on any type in the
			// controls' assembly, so an area type with several attributes gives several entries.
			var registered = typeof(WorkingArea).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes(typeof(NodeTypeDescriptorAttribute), false)
				.Cast<NodeTypeDescriptorAttribute>().Select(a => new { Area = t, a.NodeType, a.ControlType })).ToList();
			// Without this check an empty scan would let the loop below pass without testing
			// anything.
			Assert.Contains(registered, r => r.NodeType == typeof(Option) && r.ControlType == NodeControlType.TopLevel);
			foreach (var r in registered)
			{
				// Activator.CreateInstance needs a public parameterless constructor, so every
				// registered node type must have one.
				MergeNode node = (MergeNode) Activator.CreateInstance(r.NodeType);
				// Assert.IsType checks the exact type, so GetControl must return the registered
				// area class and not a subclass.
				Assert.IsType(r.Area, NodeTypeDescriptors.GetControl(r.ControlType, node));
				// A type without its own top level area falls back to its default one.
				if (!registered.Any(o => o.NodeType == r.NodeType && o.ControlType == NodeControlType.TopLevel))
					Assert.IsType(r.Area, NodeTypeDescriptors.GetControl(NodeControlType.TopLevel, node));
			}
		}

		[Fact]
		public void AutoBindWizardBindsMatchingFields()
		{
			// The header has "size" in lower case, so with case matching turned on only Name and
			// Country can pair with the page's fields.
			File.WriteAllText(Path.Combine(dir, "people.csv"), "Name,size,Country\nAnna,M,NO\n");
			Data data = new Data { Name = "D" };
			doc.Children.Add(data);
			// The table "people#csv" is how the CSV source names the file people.csv in the
			// folder.
			data.DataSource = new CSVDataSource { Folder = new ComplexTextExpression { Text = dir }, QueryMethod = QueryMethod.Table, Table = "people#csv" };
			data.Children.Add(page);
			// The page already sits under D, so the wizard can read D's CSV columns for matching.
			AutoBindWizard wizard = new AutoBindWizard(page);
			wizard.Show();
			Application.DoEvents();
			wizard.NextButton.PerformClick();
			((CheckBox) wizard.Controls.Find("matchCaseCheck", true)[0]).Checked = true;
			wizard.NextButton.PerformClick();
			((Button) wizard.Controls.Find("goButton", true)[0]).PerformClick();
			// Waits at most 3000 × 10 ms, about 30 seconds, for the matching started by goButton
			// to re-enable Next; DoEvents lets its completion reach the UI thread.
			for (int i = 0; i < 3000 && !wizard.NextButton.Enabled; i++)
			{
				System.Threading.Thread.Sleep(10);
				Application.DoEvents();
			}
			// One template page per pair of field types, then the confirm page.
			ListView confirm = null;
			// At most five template pages are stepped through, and the loop stops as soon as the
			// confirm page's list view can be found.
			for (int i = 0; i < 5 && confirm == null; i++)
			{
				// A pairing skipped and taken back again stays in.
				foreach (CheckBox skip in wizard.Controls.Find("skipType", true))
				{
					skip.Checked = true;
					skip.Checked = false;
				}
				wizard.NextButton.PerformClick();
				confirm = (ListView) wizard.Controls.Find("bindingsListView", true).FirstOrDefault();
			}
			Application.DoEvents();
			// Matched by name, in case: "size" is no match for Size.
			Assert.Equal(new[] { "Name", "Country" }, confirm.Items.Cast<ListViewItem>().Select(i => i.Text));
			// Further clicks finish the wizard; the loop ends early once it is no longer visible.
			for (int i = 0; i < 5 && wizard.Visible; i++)
				wizard.NextButton.PerformClick();
			// Finishing writes a field reference of the form $[DataNode:Column] into the text
			// box's Text expression.
			Assert.Equal("$[D:Name]", ((TextBox) page.Children["Name"]).Text.Text);
		}

		[Fact]
		public void ClickOnAFieldInThePageViewerSelectsItsNode()
		{
			PageFieldWorkingArea area = new PageFieldWorkingArea();
			Show(area);
			// Under a Data node with no source yet, the field's data tab has no fields to list.
			doc.Children.Add(new Data { Name = "D" });
			doc.Children["D"].Children.Add(page);
			area.Page = page;
			// The page viewer is a private field, so it is read by reflection.
			PageViewer viewer = (PageViewer) typeof(PageFieldWorkingArea).GetField("pageViewer", Private).GetValue(area);
			// GetFieldPositions returns groups of page, llx, lly, urx, ury; for the first widget,
			// p[1] is left, p[4] top, p[3] - p[1] width and p[4] - p[2] height.
			float[] p = new iTextSharp.text.pdf.PdfReader(page.Path.Text).AcroFields.GetFieldPositions("Name");
			RectangleF r = (RectangleF) typeof(PageViewer).GetMethod("ToScreen", Private).Invoke(viewer, new object[] { p[1], p[4], p[3] - p[1], p[4] - p[2] });
			// Calls the protected mouse handler directly with a left click at the centre of the
			// field's screen rectangle.
			typeof(PageViewer).GetMethod("OnMouseDown", Private).Invoke(viewer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int) (r.X + r.Width / 2), (int) (r.Y + r.Height / 2), 0) });
			Assert.Same(page.Children["Name"], area.MergeNode);
		}

		[Fact]
		public void ShowingATextBoxKeepsItsBorderAndMultilineExpression()
		{
			TextBox box = new TextBox { Name = "Box" };
			page.Children.Add(box);
			// Border width and MultiLine are set before the area is shown, because showing it
			// loads its controls from the node and must not write defaults back over these values.
			box.AddWidget().BorderWidth = 3;
			box.MultiLine.Text = "1 = 1";
			Show(new TextBoxWorkingArea { MergeNode = box });
			Assert.Equal(3, box.Widgets[0].BorderWidth);
			Assert.Equal("1 = 1", box.MultiLine.Text);
		}

		[Fact]
		public void PanelsWithNothingToWriteToIgnoreTheChoice()
		{
			// The panel is never shown and has no data source to write to; checking its header box
			// must simply not throw.
			XlsConnectionControl xls = new XlsConnectionControl();
			((CheckBox) xls.Controls.Find("header", true)[0]).Checked = true;
			File.WriteAllText(Path.Combine(dir, "people.csv"), "Name\nAnna\n");
			Data data = new Data { Name = "D" };
			doc.Children.Add(data);
			data.DataSource = new CSVDataSource { Folder = new ComplexTextExpression { Text = dir }, QueryMethod = QueryMethod.Table, Table = "people#csv" };
			data.Children.Add(page);
			// A list box has no expression to bind.
			GarbeNo.PDFMergician.Controls.Simple.DataFieldControl fields = new GarbeNo.PDFMergician.Controls.Simple.DataFieldControl { Field = (Field) page.Children["Colour"] };
			((System.Windows.Forms.ComboBox) fields.Controls.Find("cbFields", true)[0]).SelectedIndex = 0;
		}

		[Fact]
		public void ExpressionPreviewEyeCanBeSeen()
		{
			// Reads the image of the private pictureEye box.
			Bitmap eye = (Bitmap) ((PictureBox) typeof(ExpressionControl).GetField("pictureEye", Private).GetValue(new ExpressionControl())).Image;
			// Index i walks the bitmap row by row, with x = i % Width and y = i / Width; for a
			// 16-pixel-wide image, i = 35 is pixel (3, 2). One pixel with nonzero alpha is enough
			// to pass.
			Assert.Contains(Enumerable.Range(0, eye.Width * eye.Height), i => eye.GetPixel(i % eye.Width, i / eye.Width).A > 0);
		}

		[Fact]
		public void TreeFollowsAddedRenamedAndRemovedNodes()
		{
			// Setting Root builds the tree from the project: Nodes[0] is the project and its first
			// child is the document.
			MergeTreeView tree = new MergeTreeView { Root = project };
			Show(tree);
			TreeNode docNode = tree.Nodes[0].Nodes[0];
			Data data = new Data { Name = "D" };
			doc.Children.Add(data);
			data.Children.Add(page);
			// The tree follows Children.Add on the model without a refresh call: D appears under
			// Doc, and the page's node gets one child per page field.
			Assert.Equal(new[] { "D" }, docNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(page.Children.Count, docNode.Nodes[0].Nodes[0].Nodes.Count);
			// A rename on the model must change the existing tree node's text.
			data.Name = "E";
			Assert.Equal("E", docNode.Nodes[0].Text);
			// Moving the drop point from one child to the next redraws the marker.
			MethodInfo update = typeof(DragDropTreeView).GetMethod("updateNodeMap", Private);
			// DropPosition is a private nested enum, so its Above value is parsed by name.
			object above = Enum.Parse(typeof(DragDropTreeView).GetNestedType("DropPosition", BindingFlags.NonPublic), "Above");
			TreeNode pageNode = docNode.Nodes[0].Nodes[0];
			// updateNodeMap returns true when the drop marker changed, so moving Above from the
			// first child to the second must report a change both times.
			Assert.True((bool) update.Invoke(tree, new[] { pageNode.Nodes[0], above }));
			Assert.True((bool) update.Invoke(tree, new[] { pageNode.Nodes[1], above }));
			// Removing D from the model must also remove its node together with its subtree.
			doc.Children.Remove(data);
			Assert.Empty(docNode.Nodes);
		}
	}
}
