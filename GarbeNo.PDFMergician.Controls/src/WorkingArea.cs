using System;
using System.Drawing;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Base of the panels that edit one kind of merge node. Icon and Description describe the node
	/// type in the tree; the events tell the host which node to select or highlight.
	/// </summary>
	public class WorkingArea : System.Windows.Forms.UserControl
	{
		private MergeNode mergeNode;
		private string description = "";
		private Image icon;
		private System.ComponentModel.Container components = null;

		public event EventHandler MergeNodeChanged;
		public event MergeTreeEventHandler FieldHover;
		public event MergeTreeEventHandler FieldCreated;

		public WorkingArea()
		{
			InitializeComponent();
		}

		public virtual MergeNode MergeNode
		{
			get { return mergeNode; }
			set { mergeNode = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public Image Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		/// <summary>
		/// Every image this panel can show in the tree, for the shared image list.
		/// </summary>
		internal virtual Image[] Icons
		{
			get { return new Image[] { icon }; }
		}

		public virtual Image GetIconForNode(MergeNode node)
		{
			return icon;
		}

		public virtual string GetDescriptionForNode(MergeNode node)
		{
			return description;
		}

		/// <summary>
		/// Called once when the program ends.
		/// </summary>
		public virtual void Shutdown()
		{
			Dispose();
		}

		protected void FireMergeNodeChanged()
		{
			if (MergeNodeChanged != null)
			{
				MergeNodeChanged(this, EventArgs.Empty);
			}
		}

		protected void FireFieldHover(MergeNode node)
		{
			if (FieldHover != null)
			{
				FieldHover(this, new MergeTreeEventArgs(node));
			}
		}

		protected void FireFieldCreated(MergeNode node)
		{
			if (FieldCreated != null)
			{
				FieldCreated(this, new MergeTreeEventArgs(node));
			}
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
			this.Name = "WorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
		}
		#endregion
	}
}
