/*
 * Shows and edits the data source of a Data or SQLCommand node. Setting MergeNode points the type
 * picker at the node's current source type, then ShowSettings puts the matching settings control
 * into the panel. Picking another type in the picker replaces the node's source with a new
 * instance of that type and rebuilds the panel. The node field stays null while the picker is
 * updated, so a TypeChanged raised during that update is ignored.
 */
using System;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Hosts the data source of a Data or SQLCommand node: the type picker of the project's edition
	/// and the settings control that DataSourceDescriptors registers for the chosen type.
	/// </summary>
	[NodeTypeDescriptor(typeof(Data))]
	[NodeTypeDescriptor(typeof(SQLCommand))]
	public class DataWorkingArea : WorkingArea
	{
		private SelectDataTypeControl selectDataTypeControl;
		private Panel settingsPanel;
		private MergeNode node;
		private System.ComponentModel.Container components = null;

		public DataWorkingArea()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.selectDataTypeControl = new GarbeNo.PDFMergician.Controls.SelectDataTypeControl();
			this.settingsPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// selectDataTypeControl
			// 
			this.selectDataTypeControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.selectDataTypeControl.Name = "selectDataTypeControl";
			this.selectDataTypeControl.TypeChanged += new GarbeNo.PDFMergician.Controls.TypeChangedEventHandler(this.selectDataTypeControl_TypeChanged);
			// 
			// settingsPanel
			// 
			this.settingsPanel.AutoScroll = true;
			this.settingsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.settingsPanel.Name = "settingsPanel";
			// 
			// DataWorkingArea
			// 
			this.Controls.Add(this.settingsPanel);
			this.Controls.Add(this.selectDataTypeControl);
			this.Description = "Data";
			this.Name = "DataWorkingArea";
			this.ResumeLayout(false);
		}
		#endregion

		public override MergeNode MergeNode
		{
			get { return node; }
			set
			{
				// Cleared first so that a TypeChanged raised by SelectType returns early instead
				// of replacing the source of the old or the new node.
				node = null;
				if (value != null && value.Project != null)
				{
					selectDataTypeControl.Edition = value.Project.Creator;
				}
				selectDataTypeControl.SelectType(DataSource(value) != null ? DataSource(value).GetType() : null);
				node = value;
				ShowSettings();
			}
		}

		private static DataSource DataSource(MergeNode node)
		{
			return node is Data ? ((Data)node).DataSource : node is SQLCommand ? ((SQLCommand)node).DataSource : null;
		}

		/// <summary>
		/// A source type without a control of its own gets the control of the nearest base type.
		/// </summary>
		private void ShowSettings()
		{
			settingsPanel.Controls.Clear();
			DataSource dataSource = DataSource(node);
			DataSourceSettingsControl control = null;
			// Walks up from the source's own type. For a source of type B derived from A, B is
			// tried first, then A, then object, and the walk stops at the first registered
			// control. A null source leaves the panel empty.
			for (Type type = dataSource == null ? null : dataSource.GetType(); control == null && type != null; type = type.BaseType)
			{
				control = DataSourceDescriptors.GetControl(type);
			}
			if (control != null)
			{
				// DataSourceDescriptors shares one control per type, so assigning the source
				// reloads that single instance with this node's values.
				control.DataSource = dataSource;
				control.Dock = DockStyle.Fill;
				settingsPanel.Controls.Add(control);
			}
		}

		private void selectDataTypeControl_TypeChanged(object sender, TypeChangedEventArgs args)
		{
			// Reselecting the source's current type keeps its settings, because no new instance is
			// made.
			if (node == null || (DataSource(node) != null && DataSource(node).GetType() == args.Type))
			{
				return;
			}
			// Activator needs a public parameterless constructor on the picked type, and the
			// node's previous source is dropped.
			DataSource dataSource = (DataSource)Activator.CreateInstance(args.Type);
			if (node is Data)
			{
				((Data)node).DataSource = dataSource;
			}
			else
			{
				((SQLCommand)node).DataSource = dataSource;
			}
			ShowSettings();
		}
	}
}
