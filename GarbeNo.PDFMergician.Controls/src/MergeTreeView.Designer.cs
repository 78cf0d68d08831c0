using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using GarbeNo.PDFMergician.Core;
using Color = System.Drawing.Color;

namespace GarbeNo.PDFMergician.Controls
{
    /// <summary>
    /// A Tree of MergeNodes
    /// </summary>
    public partial class MergeTreeView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Sets up the image list and the label editing of the tree.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MergeTreeView));
            this.treeNodeImages = new System.Windows.Forms.ImageList(components);
            // 
            // treeNodeImages
            // 
            this.treeNodeImages.ImageSize = new System.Drawing.Size(24, 24);
            this.treeNodeImages.ImageStream = (System.Windows.Forms.ImageListStreamer )(resources.GetObject("treeNodeImages.ImageStream"));
            this.treeNodeImages.TransparentColor = System.Drawing.Color.Fuchsia;
            // 
            // this
            // 
            this.ImageIndex = 0;
            this.ImageList = this.treeNodeImages;
            this.ItemHeight = 32;
            this.LabelEdit = true;
            this.SelectedImageIndex = 0;
            this.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.MergeTreeView_BeforeLabelEdit);
            this.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.MergeTreeView_AfterLabelEdit);

        }

        private void MergeTreeView_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if(e.Label != null)
            {
                MergeNode node = e.Node.Tag as MergeNode;
                try
                {
                    node.Name = e.Label;
                }
                catch(System.Exception ex)
                {
                    MessageBox.Show(ex.Message, "Failed",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
                e.CancelEdit = true;
            }
        }

        private void MergeTreeView_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if(SelectedMergeNode != null && SelectedMergeNode.NameReadOnly)
            {
                e.CancelEdit = true;
            }
        }

        private void MergeTreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Select the clicked node
            setSelectedNode(GetNodeAt(e.X, e.Y), false);
        }

        private ImageList treeNodeImages;
    }
}
