using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Expressions;
using GarbeNo.PDFMergician.Expressions.UI;
using Xunit;
using TextBox = GarbeNo.PDFMergician.Core.TextBox;
using Project = GarbeNo.PDFMergician.Core.Project;

namespace GarbeNo.Tests
{
	// The expression editor on the Name field of the sample project (Project → Customers → Customer data → Form).
	[Collection("UI")]
	public class EditorTests : IDisposable
	{
		static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
		readonly Form form = new Form();

		public void Dispose() { form.Dispose(); }

		// Keys go straight to the control: under Xvfb there is no window manager to route them.
		static void Send(Control c, int msg, int key)
		{
			wndProc.Invoke(c, new object[] { Message.Create(c.Handle, msg, (IntPtr)key, IntPtr.Zero) });
			Application.DoEvents();
		}

		static void Type(Control c, string text) { foreach (char ch in text) Send(c, 0x102, ch); }

		// The member list popup: an open borderless form holding a list box.
		ListBox List()
		{
			return Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible && f.FormBorderStyle == FormBorderStyle.None).SelectMany(f => f.Controls.OfType<ListBox>()).FirstOrDefault();
		}

		// The listed items; the one named is picked with Enter.
		string[] Pick(string item)
		{
			ListBox list = List();
			Assert.NotNull(list);
			string[] items = list.Items.Cast<object>().Select(o => o.ToString()).ToArray();
			list.SelectedIndex = Array.IndexOf(items, item);
			Send(list, 0x100, (int) Keys.Enter);
			return items;
		}

		[Fact]
		public void ReferencesAreListedFromTheNodeTreeAndEditsReachTheExpression()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			SampleProjects.Copy(dir);
			Project project = Project.Load(Path.Combine(dir, "Sample.pmf"));
			TextBox name = (TextBox) project.Children[0].Children[0].Children[0].Children["Name"];
			ComplexTextExpression text = name.Text;
			text.Text = "";
			Editor editor = new Editor { Expression = text, Width = 400 };
			form.Controls.Add(editor);
			form.Show();
			Application.DoEvents();
			Control box = editor.Controls[0];

			Type(box, "To a:b/c@d ");
			Assert.Null(List());
			Assert.Equal("To a:b/c@d ", text.Text);

			Type(box, "$");
			Assert.Equal(name.GetNodeNames(), Pick("Customer"));
			Assert.Equal("To a:b/c@d $[Customer]", text.Text);

			Type(box, ":");
			Assert.Equal(new[] { "Name", "Member", "Country", "Size", "#" }, Pick("Country"));
			Assert.Null(List());
			Assert.Equal("To a:b/c@d $[Customer:Country]", text.Text);
		}
	}
}
