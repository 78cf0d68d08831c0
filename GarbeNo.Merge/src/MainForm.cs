/*
 * Holds one Project at a time. SetProject binds the project to the tree, shows its working area
 * and hooks its Dirty event, and the New, Open and sample menu commands first pass through
 * ConfirmLoseChanges. Choosing a node in the tree shows that node's top-level working area, and
 * events from working areas feed selection and hover back into the tree, so the two stay in step.
 * A merge runs Project.Merge on a background thread while SetMerging locks the menus, until
 * mergeFinished is posted back to the UI thread. Messages raised by the tree are kept in a list
 * that runs parallel to the log rows, so clicking a row selects the node that raised it.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using GarbeNo.Merge.Preferences;
using GarbeNo.Merge.Samples;
using GarbeNo.PDFMergician.Controls;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Framework;
using Crownwood.DotNetMagic.Common;

namespace GarbeNo.Merge
{
	/// <summary>
	/// The main window: the project tree, the working area of the selected node and the message log.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, IStyledFrame
	{
		#region Private fields
		private MergeTreeView treeView;
		private Splitter treeSplitter;
		private MultilineListBox logList;
		private Splitter logSplitter;
		private Panel workPanel;
		private MainMenu mainMenu;
		private MenuItem fileMenu, newItem, openItem, sampleItem, saveItem, saveAsItem, exitItem;
		private MenuItem nodeMenu, addMenu, addPageItem, pageSettingsItem, deleteItem;
		private MenuItem mergeMenu, mergeItem, cancelItem, previewItem;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Assigned to every project as its Creator in SetProject, and UpdateTitle shows the
		/// project's CreatorName in the caption.
		/// </summary>
		private readonly Edition edition;
		private Project project;
		private WorkingArea workingArea;
		/// <summary>
		/// Worker that runs runMerge. It is null until the first merge, and Merging reads its
		/// IsAlive.
		/// </summary>
		private Thread mergeThread;
		/// <summary>
		/// Message objects kept in the same order as the rows of logList, so a row index finds its
		/// message. Both are cleared together before a merge or a preview.
		/// </summary>
		private readonly ArrayList messages = new ArrayList();
		/// <summary>
		/// Used as a set, with null values, of the working areas whose events are already hooked,
		/// so JoinWorkingArea subscribes each area only once even when it is shown again.
		/// </summary>
		private readonly Hashtable joinedAreas = new Hashtable();
		#endregion

		public event EventHandler StyleChanged;

		/// <summary>
		/// Size and location come from the saved preferences, and the Manual StartPosition set in
		/// InitializeComponent makes the form use that location. The form then starts with an empty
		/// project.
		/// </summary>
		public MainForm(Edition edition)
		{
			this.edition = edition;
			InitializeComponent();
			Size = UserPreferences.Preferences.ApplicationWindowSize;
			Location = UserPreferences.Preferences.ApplicationWindowLocation;
			NewProject();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.treeView = new GarbeNo.PDFMergician.Controls.MergeTreeView();
			this.treeSplitter = new System.Windows.Forms.Splitter();
			this.logList = new GarbeNo.PDFMergician.Controls.MultilineListBox();
			this.logSplitter = new System.Windows.Forms.Splitter();
			this.workPanel = new System.Windows.Forms.Panel();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenu = new System.Windows.Forms.MenuItem("&File");
			this.newItem = new System.Windows.Forms.MenuItem("&New", new System.EventHandler(this.newItem_Click), System.Windows.Forms.Shortcut.CtrlN);
			this.openItem = new System.Windows.Forms.MenuItem("&Open...", new System.EventHandler(this.openItem_Click), System.Windows.Forms.Shortcut.CtrlO);
			this.sampleItem = new System.Windows.Forms.MenuItem("Open Sa&mple...", new System.EventHandler(this.sampleItem_Click));
			this.saveItem = new System.Windows.Forms.MenuItem("&Save", new System.EventHandler(this.saveItem_Click), System.Windows.Forms.Shortcut.CtrlS);
			this.saveAsItem = new System.Windows.Forms.MenuItem("Save &As...", new System.EventHandler(this.saveAsItem_Click));
			this.exitItem = new System.Windows.Forms.MenuItem("E&xit", new System.EventHandler(this.exitItem_Click));
			this.nodeMenu = new System.Windows.Forms.MenuItem("&Node");
			this.addMenu = new System.Windows.Forms.MenuItem("&Add");
			this.addPageItem = new System.Windows.Forms.MenuItem("Add &Pages from PDF form...", new System.EventHandler(this.addPageItem_Click));
			this.pageSettingsItem = new System.Windows.Forms.MenuItem("Page &Settings...", new System.EventHandler(this.pageSettingsItem_Click));
			this.deleteItem = new System.Windows.Forms.MenuItem("&Delete", new System.EventHandler(this.deleteItem_Click), System.Windows.Forms.Shortcut.Del);
			this.mergeMenu = new System.Windows.Forms.MenuItem("&Merge");
			this.mergeItem = new System.Windows.Forms.MenuItem("&Merge", new System.EventHandler(this.mergeItem_Click), System.Windows.Forms.Shortcut.F5);
			this.cancelItem = new System.Windows.Forms.MenuItem("&Cancel", new System.EventHandler(this.cancelItem_Click));
			this.previewItem = new System.Windows.Forms.MenuItem("&Preview", new System.EventHandler(this.previewItem_Click), System.Windows.Forms.Shortcut.F6);
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.newItem, this.openItem, this.sampleItem, this.saveItem, this.saveAsItem, this.exitItem });
			this.addMenu.MenuItems.Add("-");
			this.addMenu.Popup += new System.EventHandler(this.addMenu_Popup);
			this.nodeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.addMenu, this.addPageItem, this.pageSettingsItem, this.deleteItem });
			this.nodeMenu.Popup += new System.EventHandler(this.nodeMenu_Popup);
			this.cancelItem.Enabled = false;
			this.mergeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mergeItem, this.cancelItem, this.previewItem });
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.fileMenu, this.nodeMenu, this.mergeMenu });
			// 
			// treeView
			// 
			this.treeView.AllowDrop = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeView.Name = "treeView";
			this.treeView.Width = 240;
			this.treeView.MergeNodeSelected += new GarbeNo.PDFMergician.Controls.MergeTreeEventHandler(this.treeView_MergeNodeSelected);
			this.treeView.Message += new GarbeNo.PDFMergician.Controls.MessageEventHandler(this.treeView_Message);
			// 
			// treeSplitter
			// 
			this.treeSplitter.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeSplitter.Name = "treeSplitter";
			// 
			// logList
			// 
			this.logList.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.logList.Height = 120;
			this.logList.Name = "logList";
			this.logList.SelectedIndexChanged += new System.EventHandler(this.logList_SelectedIndexChanged);
			// 
			// logSplitter
			// 
			this.logSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.logSplitter.Name = "logSplitter";
			// 
			// workPanel
			// 
			this.workPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.workPanel.Name = "workPanel";
			// 
			// MainForm
			// 
			this.Controls.Add(this.workPanel);
			this.Controls.Add(this.logSplitter);
			this.Controls.Add(this.treeSplitter);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.logList);
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Resize += new System.EventHandler(this.MainForm_Bounds);
			this.Move += new System.EventHandler(this.MainForm_Bounds);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region IStyledFrame
		public VisualStyle Style
		{
			get { return VisualStyle.Plain; }
		}
		#endregion

		#region Public properties and methods
		public Project Project
		{
			get { return project; }
		}

		public MergeTreeView TreeView
		{
			get { return treeView; }
		}

		public WorkingArea WorkingArea
		{
			get { return workingArea; }
		}

		public MultilineListBox Log
		{
			get { return logList; }
		}

		public void NewProject()
		{
			Project newProject = new Project();
			newProject.Name = "Project";
			SetProject(newProject);
		}

		public void Open(string path)
		{
			SetProject(Project.Load(path));
		}

		/// <summary>
		/// Copies the bundled samples into the folder and opens the sample project.
		/// </summary>
		public void OpenSample(string folder)
		{
			// The copy runs first so that each .pmf resource exists in the folder when Open loads
			// it. Every resource ending in .pmf is opened in turn, so when there are several the
			// last one stays open.
			SampleProjects.Copy(folder);
			foreach (string name in SampleProjects.ResourceNames)
			{
				if (name.EndsWith(".pmf"))
				{
					Open(System.IO.Path.Combine(folder, name));
				}
			}
		}

		public void SaveAs(string path)
		{
			project.SaveAs(path);
			// The path, and with it the file name shown in the caption, may have changed.
			UpdateTitle();
		}

		/// <summary>
		/// Starts the merge of the whole project on a worker thread.
		/// </summary>
		public void Merge()
		{
			// The log rows and the messages are cleared together so their indices stay aligned.
			logList.Items.Clear();
			messages.Clear();
			SetMerging(true);
			mergeThread = new Thread(new ThreadStart(runMerge));
			// A background thread does not keep the process alive if the window closes while a
			// merge is still running.
			mergeThread.IsBackground = true;
			mergeThread.Start();
		}

		public bool Merging
		{
			// False before any merge and again once runMerge has returned.
			get { return mergeThread != null && mergeThread.IsAlive; }
		}
		#endregion

		#region Private methods
		private void SetProject(Project newProject)
		{
			// IsDirty is cleared after Creator is assigned, so the project starts out unchanged
			// whatever that assignment does.
			project = newProject;
			project.Creator = edition;
			project.IsDirty = false;
			project.Dirty += new DirtyEventHandler(project_Dirty);
			treeView.Root = project;
			ShowWorkingArea(project);
			UpdateTitle();
		}

		private void UpdateTitle()
		{
			// A path ending in a.pmf on a changed project gives "a.pmf* - " followed by the
			// CreatorName; an empty path gives "Untitled".
			string name = project.Path.Length == 0 ? "Untitled" : System.IO.Path.GetFileName(project.Path);
			Text = string.Format("{0}{1} - {2}", name, project.IsDirty ? "*" : "", project.CreatorName);
		}

		/// <summary>
		/// Shows the top level working area of the node; a field's page is set first so that the
		/// page working area shows it.
		/// </summary>
		private void ShowWorkingArea(MergeNode node)
		{
			// The nearest Page ancestor is found by walking Parent links. For a field inside a
			// group inside a page, the walk takes two steps.
			WorkingArea area = NodeTypeDescriptors.GetControl(NodeControlType.TopLevel, node);
			if (area is PageFieldWorkingArea && !(node is Page))
			{
				MergeNode page = node.Parent;
				while (page != null && !(page is Page))
				{
					page = page.Parent;
				}
				((PageFieldWorkingArea)area).Page = (Page)page;
			}
			// Handlers are hooked before MergeNode is assigned, so any event raised by that
			// assignment already reaches this form.
			if (area != null)
			{
				JoinWorkingArea(area);
				area.MergeNode = node;
			}
			// The panel is rebuilt only when a different area is needed. An area reused for
			// another node just receives the new MergeNode, and a null area leaves the panel
			// empty.
			if (area != workingArea)
			{
				workPanel.Controls.Clear();
				workingArea = area;
				if (area != null)
				{
					area.Dock = DockStyle.Fill;
					workPanel.Controls.Add(area);
				}
			}
		}

		private void JoinWorkingArea(WorkingArea area)
		{
			if (!joinedAreas.Contains(area))
			{
				joinedAreas.Add(area, null);
				area.MergeNodeChanged += new EventHandler(workingArea_MergeNodeChanged);
				area.FieldHover += new MergeTreeEventHandler(workingArea_FieldHover);
				area.FieldCreated += new MergeTreeEventHandler(workingArea_FieldCreated);
				PageFieldWorkingArea pageArea = area as PageFieldWorkingArea;
				if (pageArea != null)
				{
					// Only the first stored entry is applied, which matches
					// pageArea_UserConfigurationChanged storing a one-element array.
					string[] configuration = UserPreferences.Preferences.PagesConfiguration;
					if (configuration.Length > 0)
					{
						pageArea.UserConfiguration = configuration[0];
					}
					pageArea.UserConfigurationChanged += new EventHandler(pageArea_UserConfigurationChanged);
				}
			}
		}

		/// <summary>
		/// Asks to save a changed project; false when the user cancels.
		/// </summary>
		private bool ConfirmLoseChanges()
		{
			if (project == null || !project.IsDirty)
			{
				return true;
			}
			// Yes runs the normal save, which may open Save As. If that dialog is cancelled the
			// project stays dirty and the result is false, so the caller keeps the project.
			// Cancel, and closing the box, fall to default.
			switch (MessageBox.Show(this, "Save the changes to the project?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					saveItem_Click(this, EventArgs.Empty);
					return !project.IsDirty;
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs on mergeThread. mergeFinished is posted with BeginInvoke so that the menu items are
		/// changed on the UI thread.
		/// </summary>
		private void runMerge()
		{
			project.Merge();
			BeginInvoke(new EventHandler(mergeFinished));
		}

		private void mergeFinished(object sender, EventArgs e)
		{
			SetMerging(false);
		}

		private void SetMerging(bool merging)
		{
			// While a merge runs, Preview and the File and Node menus are disabled, so the project
			// cannot be replaced or edited from the menus; Cancel is enabled only then.
			mergeItem.Enabled = previewItem.Enabled = fileMenu.Enabled = nodeMenu.Enabled = !merging;
			cancelItem.Enabled = merging;
		}

		/// <summary>
		/// Lists every concrete MergeNode subclass in MergeNode's assembly, other than Project,
		/// that has a parameterless constructor, which addItem_Click needs for
		/// Activator.CreateInstance. The reflection runs again on each read.
		/// </summary>
		private static Type[] NodeTypes
		{
			get
			{
				ArrayList types = new ArrayList();
				foreach (Type type in typeof(MergeNode).Assembly.GetTypes())
				{
					if (type.IsSubclassOf(typeof(MergeNode)) && !type.IsAbstract && type != typeof(Project) && type.GetConstructor(Type.EmptyTypes) != null)
					{
						types.Add(type);
					}
				}
				return (Type[])types.ToArray(typeof(Type));
			}
		}
		#endregion

		#region Event handlers
		private void newItem_Click(object sender, EventArgs e)
		{
			if (ConfirmLoseChanges())
			{
				NewProject();
			}
		}

		private void openItem_Click(object sender, EventArgs e)
		{
			if (!ConfirmLoseChanges())
			{
				return;
			}
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Projects (*.pmf)|*.pmf|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						Open(dialog.FileName);
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, ex.Message, "Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		private void sampleItem_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = "Folder for the sample files";
				if (ConfirmLoseChanges() && dialog.ShowDialog(this) == DialogResult.OK)
				{
					OpenSample(dialog.SelectedPath);
				}
			}
		}

		private void saveItem_Click(object sender, EventArgs e)
		{
			if (project.Path.Length == 0)
			{
				saveAsItem_Click(sender, e);
			}
			else
			{
				SaveAs(project.Path);
			}
		}

		private void saveAsItem_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "Projects (*.pmf)|*.pmf";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					SaveAs(dialog.FileName);
				}
			}
		}

		private void exitItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void nodeMenu_Popup(object sender, EventArgs e)
		{
			MergeNode selected = treeView.SelectedMergeNode;
			addPageItem.Enabled = selected != null && selected.IsChildTypeAllowed(typeof(Page));
			pageSettingsItem.Enabled = selected is Page;
			// A node must have a parent to be deleted, so the root project cannot be removed.
			deleteItem.Enabled = selected != null && selected.Parent != null;
		}

		/// <summary>
		/// Offers one item for each node type that the selected node accepts as a child.
		/// </summary>
		private void addMenu_Popup(object sender, EventArgs e)
		{
			// Rebuilt on every popup because the choices depend on the current selection. The "-"
			// added in InitializeComponent gives the item a child, so it opens as a submenu before
			// the first popup.
			addMenu.MenuItems.Clear();
			MergeNode selected = treeView.SelectedMergeNode;
			if (selected != null)
			{
				foreach (Type type in NodeTypes)
				{
					if (selected.IsChildTypeAllowed(type))
					{
						MenuItem item = new MenuItem(type.Name, new EventHandler(addItem_Click));
						addMenu.MenuItems.Add(item);
					}
				}
			}
			// Appears when nothing is selected or the selection allows no listed type.
			if (addMenu.MenuItems.Count == 0)
			{
				addMenu.MenuItems.Add("(none)").Enabled = false;
			}
		}

		private void addItem_Click(object sender, EventArgs e)
		{
			MergeNode selected = treeView.SelectedMergeNode;
			// The item's text is the type's short name, and it is looked up in MergeNode's
			// namespace within MergeNode's assembly.
			Type type = typeof(MergeNode).Assembly.GetType(typeof(MergeNode).Namespace + "." + ((MenuItem)sender).Text);
			MergeNode node = (MergeNode)Activator.CreateInstance(type);
			// Types whose constructor leaves Name null are named after their type.
			if (node.Name == null)
			{
				node.Name = type.Name;
			}
			selected.Children.Add(node);
		}

		private void addPageItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "PDF forms (*.pdf)|*.pdf";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					MergeNode selected = treeView.SelectedMergeNode;
					// Adds one Page node per page of the chosen PDF, indexed from 0 but named with
					// a 1-based number: a 3-page file form.pdf gives "form 1", "form 2" and "form
					// 3".
					int count = Page.GetPageCount(dialog.FileName);
					for (int index = 0; index < count; index++)
					{
						Page page = new Page(dialog.FileName, index);
						page.Name = string.Format("{0} {1}", System.IO.Path.GetFileNameWithoutExtension(dialog.FileName), index + 1);
						selected.Children.Add(page);
					}
				}
			}
		}

		/// <summary>
		/// The page working area shows no settings, so they open in a dialog of their own.
		/// </summary>
		private void pageSettingsItem_Click(object sender, EventArgs e)
		{
			using (Form dialog = new Form())
			{
				BasicPageWorkingArea area = new BasicPageWorkingArea();
				area.Dock = DockStyle.Fill;
				// Bound to the selected node, which the menu only allows when that node is a Page.
				area.MergeNode = treeView.SelectedMergeNode;
				dialog.Text = "Page Settings";
				dialog.ClientSize = new System.Drawing.Size(360, 200);
				dialog.Controls.Add(area);
				dialog.ShowDialog(this);
			}
		}

		private void deleteItem_Click(object sender, EventArgs e)
		{
			MergeNode selected = treeView.SelectedMergeNode;
			// Repeats the check from nodeMenu_Popup, because Enabled is refreshed only when the
			// menu pops up, so the Del shortcut may act on a later selection.
			if (selected != null && selected.Parent != null)
			{
				selected.Parent.Children.Remove(selected);
			}
		}

		private void mergeItem_Click(object sender, EventArgs e)
		{
			Merge();
		}

		private void cancelItem_Click(object sender, EventArgs e)
		{
			// Enabled only while merging, through SetMerging.
			project.Cancel();
		}

		private void previewItem_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedMergeNode != null)
			{
				// Clearing the log makes the preview's messages start at row 0, aligned with
				// messages.
				logList.Items.Clear();
				messages.Clear();
				treeView.SelectedMergeNode.Preview();
			}
		}

		private void treeView_MergeNodeSelected(object sender, MergeTreeEventArgs e)
		{
			ShowWorkingArea(e.Node);
		}

		private void treeView_Message(object sender, GarbeNo.PDFMergician.Controls.MessageEventArgs args)
		{
			messages.Add(args.Message);
			logList.Items.Add(string.Format("{0}: {1}", args.Message.Severity, args.Message.Text));
			// Scrolls the newest row into view.
			logList.TopIndex = logList.Items.Count - 1;
		}

		private void logList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The range check covers SelectedIndex -1, when nothing is selected, and any row
			// without a stored message.
			if (logList.SelectedIndex >= 0 && logList.SelectedIndex < messages.Count)
			{
				treeView.SelectedMergeNode = ((GarbeNo.PDFMergician.Core.Message)messages[logList.SelectedIndex]).MergeNode;
			}
		}

		/// <summary>
		/// A page working area with no field selected stands for its page.
		/// </summary>
		private void workingArea_MergeNodeChanged(object sender, EventArgs e)
		{
			MergeNode node = ((WorkingArea)sender).MergeNode;
			if (node == null && sender is PageFieldWorkingArea)
			{
				node = ((PageFieldWorkingArea)sender).Page;
			}
			treeView.SelectedMergeNode = node;
		}

		private void workingArea_FieldHover(object sender, MergeTreeEventArgs e)
		{
			treeView.HoverMergeNode = e.Node;
		}

		private void workingArea_FieldCreated(object sender, MergeTreeEventArgs e)
		{
			treeView.SelectedMergeNode = e.Node;
		}

		private void pageArea_UserConfigurationChanged(object sender, EventArgs e)
		{
			// Stores only this area's configuration as a one-element array, which JoinWorkingArea
			// reads back at index 0 for the next page area.
			UserPreferences.Preferences.PagesConfiguration = new string[] { ((PageFieldWorkingArea)sender).UserConfiguration };
		}

		private void project_Dirty(object sender, DirtyEventArgs args)
		{
			// When Dirty is raised on another thread, such as mergeThread, the same handler is
			// posted again with BeginInvoke so the caption is updated on the UI thread.
			if (InvokeRequired)
			{
				BeginInvoke(new DirtyEventHandler(project_Dirty), new object[] { sender, args });
			}
			else
			{
				UpdateTitle();
			}
		}

		private void MainForm_Bounds(object sender, EventArgs e)
		{
			// Records bounds only for a normal, visible window, so minimized or maximized bounds,
			// and bounds set before the form is shown, are not saved as the restore size.
			if (WindowState == FormWindowState.Normal && Visible)
			{
				UserPreferences.Preferences.ApplicationWindowSize = Size;
				UserPreferences.Preferences.ApplicationWindowLocation = Location;
			}
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A running merge is cancelled first. Closing then still depends on the save prompt,
			// and Cancel there keeps the form open.
			if (Merging)
			{
				project.Cancel();
			}
			e.Cancel = !ConfirmLoseChanges();
		}
		#endregion
	}
}
