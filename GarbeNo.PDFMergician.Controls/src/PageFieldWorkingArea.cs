/*
 * A page-editing control: the left pane shows a preview of the current page with tools for
 * creating fields, and the right pane shows editors for the field selected in that preview. A
 * selection in the viewer goes through the MergeNode setter, which rebuilds the right pane in
 * UpdateFieldPane and raises MergeNodeChanged. Giving MergeNode a page node forwards it to Page,
 * which swaps the shown page and then clears the field selection. The right pane's width is saved
 * and restored as the string UserConfiguration, and the tab control follows the style of the
 * parent form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using GarbeNo.Common.Util;
using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Framework;

namespace GarbeNo.PDFMergician.Controls {

	[NodeTypeDescriptor(typeof(Core.Page))]
	[NodeTypeDescriptor(typeof(Core.TextBox), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.Pagination), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.Signature), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.ComboBox), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.Option), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.PushButton), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.CheckBox), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.FieldArray), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.ListBox), NodeControlType.TopLevel)]
	[NodeTypeDescriptor(typeof(Core.RadioButton), NodeControlType.TopLevel)]
	public class PageFieldWorkingArea : WorkingArea {
		private System.Windows.Forms.Panel rightPane;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel leftPane;
		private System.Windows.Forms.Label lbPreview;
		private System.Windows.Forms.Label lbField;
		private System.Windows.Forms.Panel previewPane;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel fieldPane;
		private Core.Page pageNode;
		private System.Windows.Forms.Label lbNoField;
		private System.Windows.Forms.Label lbNoFields;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageSimple;
		private System.Windows.Forms.TabPage tabPageAdvanced;
		private SimpleWorkingArea simpleWorkingArea;
		private Crownwood.DotNetMagic.Controls.TabControl documentTabControl;
		private Crownwood.DotNetMagic.Controls.TabPage tabPagePreview;
		private Crownwood.DotNetMagic.Controls.TabPage tabPageSettings;
		private PageViewer pageViewer;
		private BasicPageWorkingArea basicPageWorkingArea;
		private Core.MergeNode currentNode;
		private IStyledFrame styledFrame;

		public event EventHandler UserConfigurationChanged;

		public PageFieldWorkingArea() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The settings tab is removed and tab headers are always hidden, so only the preview
			// can be chosen; SetPageNodeOnSelectedTab still handles the settings branch.
			this.pageViewer.InitializeViewer();
			this.pageViewer.CreateControl();
			this.pageViewer.ShowFieldCreationTools = true;
			this.documentTabControl.TabPages.Remove(this.tabPageSettings);
			this.documentTabControl.HideTabsMode = Crownwood.DotNetMagic.Controls.HideTabsModes.HideAlways;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageFieldWorkingArea));
			this.rightPane = new System.Windows.Forms.Panel();
			this.fieldPane = new System.Windows.Forms.Panel();
			this.simpleWorkingArea = new GarbeNo.PDFMergician.Controls.SimpleWorkingArea();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageSimple = new System.Windows.Forms.TabPage();
			this.tabPageAdvanced = new System.Windows.Forms.TabPage();
			this.lbNoFields = new System.Windows.Forms.Label();
			this.lbNoField = new System.Windows.Forms.Label();
			this.lbField = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.leftPane = new System.Windows.Forms.Panel();
			this.documentTabControl = new Crownwood.DotNetMagic.Controls.TabControl();
			this.tabPagePreview = new Crownwood.DotNetMagic.Controls.TabPage();
			this.pageViewer = new GarbeNo.PDFMergician.Controls.PageViewer();
			this.tabPageSettings = new Crownwood.DotNetMagic.Controls.TabPage();
			this.basicPageWorkingArea = new GarbeNo.PDFMergician.Controls.BasicPageWorkingArea();
			this.lbPreview = new System.Windows.Forms.Label();
			this.previewPane = new System.Windows.Forms.Panel();
			this.rightPane.SuspendLayout();
			this.fieldPane.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.leftPane.SuspendLayout();
			this.documentTabControl.SuspendLayout();
			this.tabPagePreview.SuspendLayout();
			this.tabPageSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// rightPane
			// 
			this.rightPane.Controls.Add(this.fieldPane);
			this.rightPane.Controls.Add(this.lbField);
			this.rightPane.Dock = System.Windows.Forms.DockStyle.Right;
			this.rightPane.Location = new System.Drawing.Point(280, 0);
			this.rightPane.Name = "rightPane";
			this.rightPane.Size = new System.Drawing.Size(232, 408);
			this.rightPane.TabIndex = 0;
			// 
			// fieldPane
			// 
			this.fieldPane.Controls.Add(this.simpleWorkingArea);
			this.fieldPane.Controls.Add(this.tabControl);
			this.fieldPane.Controls.Add(this.lbNoFields);
			this.fieldPane.Controls.Add(this.lbNoField);
			this.fieldPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fieldPane.Location = new System.Drawing.Point(0, 24);
			this.fieldPane.Name = "fieldPane";
			this.fieldPane.Size = new System.Drawing.Size(232, 384);
			this.fieldPane.TabIndex = 9;
			// 
			// simpleWorkingArea
			// 
			this.simpleWorkingArea.AutoScroll = true;
			this.simpleWorkingArea.Description = "";
			this.simpleWorkingArea.Icon = null;
			this.simpleWorkingArea.Location = new System.Drawing.Point(88, 120);
			this.simpleWorkingArea.Name = "simpleWorkingArea";
			this.simpleWorkingArea.Size = new System.Drawing.Size(128, 120);
			this.simpleWorkingArea.TabIndex = 21;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageSimple);
			this.tabControl.Controls.Add(this.tabPageAdvanced);
			this.tabControl.Location = new System.Drawing.Point(16, 16);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(200, 100);
			this.tabControl.TabIndex = 20;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageSimple
			// 
			this.tabPageSimple.Location = new System.Drawing.Point(4, 22);
			this.tabPageSimple.Name = "tabPageSimple";
			this.tabPageSimple.Size = new System.Drawing.Size(192, 74);
			this.tabPageSimple.TabIndex = 0;
			this.tabPageSimple.Text = "Data";
			// 
			// tabPageAdvanced
			// 
			this.tabPageAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tabPageAdvanced.Name = "tabPageAdvanced";
			this.tabPageAdvanced.Size = new System.Drawing.Size(192, 74);
			this.tabPageAdvanced.TabIndex = 1;
			this.tabPageAdvanced.Text = "Advanced";
			// 
			// lbNoFields
			// 
			this.lbNoFields.Location = new System.Drawing.Point(8, 256);
			this.lbNoFields.Name = "lbNoFields";
			this.lbNoFields.Size = new System.Drawing.Size(168, 80);
			this.lbNoFields.TabIndex = 19;
			this.lbNoFields.Text = "There are no fields on this page.";
			this.lbNoFields.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbNoField
			// 
			this.lbNoField.Location = new System.Drawing.Point(8, 200);
			this.lbNoField.Name = "lbNoField";
			this.lbNoField.Size = new System.Drawing.Size(152, 40);
			this.lbNoField.TabIndex = 18;
			this.lbNoField.Text = "No field has been selected. Select a field in the page on the left.";
			this.lbNoField.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbField
			// 
			this.lbField.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbField.Location = new System.Drawing.Point(0, 0);
			this.lbField.Name = "lbField";
			this.lbField.Size = new System.Drawing.Size(232, 24);
			this.lbField.TabIndex = 0;
			this.lbField.Text = "Field";
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(264, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(16, 408);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
			// 
			// leftPane
			// 
			this.leftPane.Controls.Add(this.documentTabControl);
			this.leftPane.Controls.Add(this.lbPreview);
			this.leftPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftPane.Location = new System.Drawing.Point(0, 0);
			this.leftPane.Name = "leftPane";
			this.leftPane.Size = new System.Drawing.Size(264, 408);
			this.leftPane.TabIndex = 2;
			// 
			// documentTabControl
			// 
			this.documentTabControl.AllowDragReorder = false;
			this.documentTabControl.AllowDrop = false;
			this.documentTabControl.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiBox;
			this.documentTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.documentTabControl.Location = new System.Drawing.Point(0, 24);
			this.documentTabControl.Name = "documentTabControl";
			this.documentTabControl.OfficeDockSides = false;
			this.documentTabControl.SelectedIndex = 0;
			this.documentTabControl.ShowDropSelect = false;
			this.documentTabControl.Size = new System.Drawing.Size(264, 384);
			this.documentTabControl.TabIndex = 1;
			this.documentTabControl.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
																	   this.tabPagePreview,
																	   this.tabPageSettings});
			this.documentTabControl.TextTips = true;
			this.documentTabControl.SelectionChanged += new Crownwood.DotNetMagic.Controls.SelectTabHandler(this.documentTabControl_SelectionChanged);
			// 
			// tabPagePreview
			// 
			this.tabPagePreview.Controls.Add(this.pageViewer);
			this.tabPagePreview.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabPagePreview.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabPagePreview.InactiveTextColor = System.Drawing.Color.Empty;
			this.tabPagePreview.Location = new System.Drawing.Point(1, 1);
			this.tabPagePreview.Name = "tabPagePreview";
			this.tabPagePreview.SelectBackColor = System.Drawing.Color.Empty;
			this.tabPagePreview.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabPagePreview.SelectTextColor = System.Drawing.Color.Empty;
			this.tabPagePreview.Size = new System.Drawing.Size(262, 353);
			this.tabPagePreview.TabIndex = 4;
			this.tabPagePreview.Title = "Preview";
			this.tabPagePreview.ToolTip = "Page";
			// 
			// pageViewer
			// 
			this.pageViewer.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pageViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageViewer.Editable = true;
			this.pageViewer.Location = new System.Drawing.Point(0, 0);
			this.pageViewer.Name = "pageViewer";
			this.pageViewer.Page = null;
			this.pageViewer.SelectedField = null;
			this.pageViewer.ShowFieldCreationTools = false;
			this.pageViewer.ShowGridTools = true;
			this.pageViewer.Size = new System.Drawing.Size(262, 353);
			this.pageViewer.TabIndex = 0;
			this.pageViewer.FieldHover += new FieldEventHandler(this.pageViewer_FieldHover);
			this.pageViewer.FieldCreated += new FieldEventHandler(this.pageViewer_FieldCreated);
			this.pageViewer.SelectedFieldChanged += new System.EventHandler(this.pageViewer_SelectedFieldChanged);
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Controls.Add(this.basicPageWorkingArea);
			this.tabPageSettings.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabPageSettings.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabPageSettings.InactiveTextColor = System.Drawing.Color.Empty;
			this.tabPageSettings.Location = new System.Drawing.Point(1, 1);
			this.tabPageSettings.Name = "tabPageSettings";
			this.tabPageSettings.SelectBackColor = System.Drawing.Color.Empty;
			this.tabPageSettings.Selected = false;
			this.tabPageSettings.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabPageSettings.SelectTextColor = System.Drawing.Color.Empty;
			this.tabPageSettings.Size = new System.Drawing.Size(262, 353);
			this.tabPageSettings.TabIndex = 5;
			this.tabPageSettings.Title = "Settings";
			this.tabPageSettings.ToolTip = "Page";
			// 
			// basicPageWorkingArea
			// 
			this.basicPageWorkingArea.AutoScroll = true;
			this.basicPageWorkingArea.Description = "Page";
			this.basicPageWorkingArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.basicPageWorkingArea.Icon = ((System.Drawing.Image)(resources.GetObject("basicPageWorkingArea.Icon")));
			this.basicPageWorkingArea.Location = new System.Drawing.Point(0, 0);
			this.basicPageWorkingArea.Name = "basicPageWorkingArea";
			this.basicPageWorkingArea.Size = new System.Drawing.Size(262, 353);
			this.basicPageWorkingArea.TabIndex = 0;
			// 
			// lbPreview
			// 
			this.lbPreview.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbPreview.Location = new System.Drawing.Point(0, 0);
			this.lbPreview.Name = "lbPreview";
			this.lbPreview.Size = new System.Drawing.Size(264, 24);
			this.lbPreview.TabIndex = 0;
			this.lbPreview.Text = "Document";
			// 
			// previewPane
			// 
			this.previewPane.Location = new System.Drawing.Point(0, 0);
			this.previewPane.Name = "previewPane";
			this.previewPane.Size = new System.Drawing.Size(200, 100);
			this.previewPane.TabIndex = 0;
			// 
			// PageFieldWorkingArea
			// 
			this.Controls.Add(this.leftPane);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.rightPane);
			this.Description = "Page";
			this.Icon = ((System.Drawing.Image)(resources.GetObject("$this.Icon")));
			this.Name = "PageFieldWorkingArea";
			this.Size = new System.Drawing.Size(512, 408);
			this.rightPane.ResumeLayout(false);
			this.fieldPane.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.leftPane.ResumeLayout(false);
			this.documentTabControl.ResumeLayout(false);
			this.tabPagePreview.ResumeLayout(false);
			this.tabPageSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The getter reads only lbPreview, because UpdateFieldPane copies lbPreview.Visible into
		/// lbField when a field is shown and hides lbField otherwise.
		/// </summary>
		public bool TopLabelsVisible {
			get { return lbPreview.Visible; }
			set { lbPreview.Visible = lbField.Visible = value;  }
		}

		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged (e);
			// Apply the frame's current style now and follow any later style changes, of this
			// frame only.
			if (styledFrame != null) {
				// Detaching from the previous frame first keeps a reparented control from also
				// following its old form's style changes.
				styledFrame.StyleChanged -= new EventHandler(frame_StyleChanged);
			}
			styledFrame = ParentForm as IStyledFrame;
			if (styledFrame != null) {
				styledFrame.StyleChanged += new EventHandler(frame_StyleChanged);
                documentTabControl.Style = styledFrame.Style;
			}
		}

        /// <summary>
        /// A null selection also goes through the setter, which puts the placeholder label in the
        /// field pane.
        /// </summary>
        private void pageViewer_SelectedFieldChanged(object sender, EventArgs e)
        {
            Core.Field selectedField = pageViewer.SelectedField;
			MergeNode = selectedField;
        }

		/// <summary> Get/set the page node</summary>
		public Core.Page Page {
			get {
				return pageNode;
			}
			set {
				// Assigning the same page does nothing. A different page is passed to the selected
				// tab, and the field pane is reset to a placeholder. For a path of forms\a.pdf,
				// the label reads "Document: a.pdf".
				if ( pageNode != value ) {
					pageNode = value;
					SetPageNodeOnSelectedTab();
					if ( value != null ) {
						string path = pageNode.Path.Evaluate() as string;
						lbPreview.Text = string.Format("Document: {0}", System.IO.Path.GetFileName(path));
					} else {
						lbPreview.Text = "Document: none";
					}
					UpdateFieldPane(null);
				}
			}
		}

		/// <summary> Get/set the merge node </summary>
		/// <remarks> If it's a page node, the call will be forwarded to the Page property. </remarks>
		public override MergeNode MergeNode {
			get {
				return currentNode;
			}
			set {
				// The recursive MergeNode = null clears a previously selected field: it resets the
				// viewer selection and the pane and fires MergeNodeChanged. If no field was
				// selected, nothing fires.
				if ( value is Core.Page ) {
					Page = value as Core.Page;
					MergeNode = null;
				} else if ( currentNode != value ) {
					this.pageViewer.SelectedField = value as Core.Field;
					currentNode = value;
					UpdateFieldPane(currentNode);
					FireMergeNodeChanged();
				}
			}
		}

		/// <summary>
		/// Walks up the Parent chain and returns the nearest Page node, or null if no ancestor is a
		/// page.
		/// </summary>
		private static Core.Page FindPageParent(Core.MergeNode node) {
			while (node != null) {
				if (node is Core.Page)
					return (Core.Page)node;
				node = node.Parent;
			}
			return null;
		}

		public string UserConfiguration {
			get {
				// The width in pixels as a decimal string. For example, "300" restores a 300-pixel
				// right pane.
				return rightPane.Width.ToString();
			}
			set {
				// An empty string leaves the width unchanged. Text that is not a number, or that
				// overflows int, is swallowed by the catch, so the width also stays the same.
				if (!StringUtil.IsEmpty(value)) {
					try {
						rightPane.Width = int.Parse(value);
					} catch {
					}
				}
			}
		}

		private void UpdateFieldPane(MergeNode mergeNode) {
			// Both tab pages are emptied first so that editors from the previous field do not stay
			// attached.
			tabPageSimple.Controls.Clear();
			tabPageAdvanced.Controls.Clear();
			WorkingArea workingArea = NodeTypeDescriptors.GetControl(NodeControlType.Default, mergeNode);
			bool showTabs = false;

			// These five field types get a two-tab layout: the shared simple editor on the Data
			// tab and the type-specific editor on the Advanced tab. Other types show their editor
			// directly.
			if (mergeNode is Core.TextBox) {
				showTabs = true;
			} else if (mergeNode is Core.CheckBox) {
				showTabs = true;
			} else if (mergeNode is Core.RadioButton) {
				showTabs = true;
			} else if (mergeNode is Core.ComboBox) {
				showTabs = true;
			} else if (mergeNode is Core.ListBox) {
				showTabs = true;
			}

			if ( workingArea != null ) {
				workingArea.MergeNode = mergeNode;
				lbField.Visible = lbPreview.Visible;
				lbField.Text = string.Format("Field: {0}", mergeNode.Name);
				workingArea.Dock = DockStyle.Fill;
				if (showTabs) {
					simpleWorkingArea.MergeNode = mergeNode;
					simpleWorkingArea.Dock = DockStyle.Fill;
					tabControl.Dock = DockStyle.Fill;
			
					tabPageSimple.Controls.Add(simpleWorkingArea);
					tabPageAdvanced.Controls.Add(workingArea);

					ControlUtils.ReplaceControl(fieldPane, tabControl);
				} else {
					ControlUtils.ReplaceControl(fieldPane, workingArea);
				}
			} else {
				// With no editor, the placeholder text depends on whether the viewer shows any
				// widgets: "no field selected" if it does, "no fields on this page" if it does
				// not.
				if (pageViewer.WidgetCount > 0) {
					lbNoField.Dock = DockStyle.Fill;
					ControlUtils.ReplaceControl(fieldPane, lbNoField);
					lbField.Visible = false;
				} else {
					lbNoFields.Dock = DockStyle.Fill;
					ControlUtils.ReplaceControl(fieldPane, lbNoFields);
					lbField.Visible = false;
				}
			}
		}

		/// <summary>
		/// Matches the PDF field's FullName against the children of the current page node. It
		/// returns null when there is no page or no field.
		/// </summary>
		private MergeNode FindFieldNode(TallComponents.PDF.Forms.Field field) {
			MergeNode node = null;
			if ( pageNode != null && field != null ) {
				node = pageNode.Children[field.FullName];
			}
			return node;
		}

		/// <summary>
		/// Viewer events are re-raised through the base class, so listeners subscribe to this
		/// control rather than to the viewer.
		/// </summary>
		private void pageViewer_FieldHover(object sender, FieldArgs e) {
			MergeNode node = e.Field;
			FireFieldHover(node);
		}

		private void pageViewer_FieldCreated(object sender, FieldArgs e) {
			FireFieldCreated(e.Field);
		} 

		/// <summary>
		/// Switching tabs pushes the current node into the editor hosted on the new tab. A tab left
		/// empty by a placeholder returns early.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
			if(this.tabControl.SelectedTab.Controls.Count == 0) {
				return;
			}

			WorkingArea workingArea = this.tabControl.SelectedTab.Controls[0] as WorkingArea;
	
			if( workingArea != null) {
				workingArea.MergeNode = currentNode;
			}
		}

		/// <summary>
		/// Lets the host save the new UserConfiguration width after the user drags the splitter.
		/// </summary>
		private void splitter1_SplitterMoved(object sender, SplitterEventArgs e) {
			if ( this.UserConfigurationChanged != null ) {
				UserConfigurationChanged(this, new System.EventArgs());
			}
		}

		private void frame_StyleChanged(object sender, System.EventArgs e) {
            // The cast holds because this handler is attached only to a parent form that
            // implements IStyledFrame.
            documentTabControl.Style = ((IStyledFrame)sender).Style;
		}

		private void documentTabControl_SelectionChanged(Crownwood.DotNetMagic.Controls.TabControl sender, Crownwood.DotNetMagic.Controls.TabPage oldPage, Crownwood.DotNetMagic.Controls.TabPage newPage)
		{
			SetPageNodeOnSelectedTab();
		}

		/// <summary>
		/// Only the control on the selected tab receives the page. The other control is given null,
		/// so the page is never shown in both at once.
		/// </summary>
		private void SetPageNodeOnSelectedTab() {
			if ( documentTabControl.SelectedTab == tabPagePreview ) {
				this.pageViewer.Page = this.Page;
				this.basicPageWorkingArea.MergeNode = null;
			} else {
				this.pageViewer.Page = null;
				this.basicPageWorkingArea.MergeNode = this.Page;
			}
		}
	} // class PageFieldWorkingArea
} // namespace GarbeNo.PDFMergician.Controls
