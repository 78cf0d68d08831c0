/*
 * Displays a Project as a tree of MergeTreeNodes and translates between tree selection and the
 * selected MergeNode, raising MergeNodeSelected when the selection comes from AfterSelect but not
 * from a mouse press. Replacing Root detaches the old nodes from the model before the new tree is
 * built. Messages reported by nodes arrive through fireMessage and are raised as Message on the
 * control's UI thread. The hover setter highlights at most one node at a time by looking up the
 * tree node for a MergeNode.
 */
using System;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
    /// <summary>
    /// A Tree of MergeNodes
    /// </summary>
    public partial class MergeTreeView:DragDropTreeView
    {
        public event MergeTreeEventHandler MergeNodeSelected;
        public event MessageEventHandler Message;

        /// <summary>
        /// Initializes a new instance of the MergeTreeView class.
        /// </summary>
        public MergeTreeView()
        {
            //
            // Required for Windows.Forms Class Composition Designer support.
            //
            InitializeComponent();
            // Together these styles route painting through an off-screen buffer, reducing flicker
            // when many nodes repaint.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            AfterSelect += new TreeViewEventHandler(nodeSelected);
            MouseDown += new MouseEventHandler(MergeTreeView_MouseDown);
            // Assigned after InitializeComponent, so the shared node icon list replaces the
            // designer's image list; reading NodeIcons also builds the icon indexes that
            // MergeTreeNode needs to pick an image.
            ImageList = NodeTypeDescriptors.NodeIcons;
        }

        /// <summary>
        /// Gets or sets the root of the tree
        /// </summary>
        public Project Root
        {
            get
            {
                return root;
            }
            set
            {
                // Assigning the same project does nothing, so the tree is not rebuilt and the
                // selection is kept.
                if(root != value)
                {
                    root = value;
                    // Detaches the old tree from the old project's events.
                    foreach(MergeTreeNode treeNode in Nodes)
                    {
                        treeNode.onRemove();
                    }
                    Nodes.Clear();
                    if(root != null)
                    {
                        MergeTreeNode treeRoot = new MergeTreeNode(root);
                        Nodes.Add(treeRoot);
                        SelectedNode = treeRoot;
                    }
                }
            }
        }

        private void nodeSelected(object sender, TreeViewEventArgs args)
        {
            setSelectedNode(args.Node, true);
        }

        /// <summary>
        /// The MergeNode is read from Tag and a null node clears the selection; with fireEvent true
        /// listeners are notified even when the selection did not change.
        /// </summary>
        private void setSelectedNode(TreeNode node, bool fireEvent)
        {
            if(node == null)
            {
                SelectedMergeNode = null;
            }
            else
            {
                SelectedMergeNode = node.Tag as MergeNode;
            }

            if(fireEvent && MergeNodeSelected != null)
            {
                MergeNodeSelected(this, new MergeTreeEventArgs(SelectedMergeNode));
            }
        }

        internal void fireMessage(MergeTreeNode treeNode, Core.Message message)
        {
            if(Message != null)
            {
                MessageEventArgs eventArgs = new MessageEventArgs(treeNode, message);

                // Called from a thread other than the control's, BeginInvoke queues the raise on
                // the UI thread and returns without waiting; otherwise the event is raised
                // directly.
                if(InvokeRequired)
                {
                    BeginInvoke(new MessageEventHandler(syncFireMessage),
                                new object[] { this, eventArgs });
                }
                else
                {
                    syncFireMessage(this, eventArgs);
                }
            }
        }

        private void syncFireMessage(object sender, MessageEventArgs args)
        {
            // The handler list is copied to a local first, so a subscriber removed between the
            // check and the call cannot leave a null delegate to invoke.
            MessageEventHandler h = Message;

            if(h != null)
            {
                h(sender, args);
            }
        }

        /// <summary>
        /// Gets/sets the currently selected MergeNode
        /// </summary>
        public MergeNode SelectedMergeNode
        {
            get
            {
                return selectedNode;
            }
            set
            {
                // The equality check also ends re-entry: if setting SelectedNode raises
                // AfterSelect, nodeSelected writes the same MergeNode back and the setter returns
                // at once. A MergeNode with no tree node gives a null SelectedNode.
                if(selectedNode != value)
                {
                    selectedNode = value;
                    SelectedNode = FindMergeTreeNode(value);
                }
            }
        }

        public MergeNode HoverMergeNode
        {
            get
            {
                return hoverNode;
            }
            set
            {
                if(hoverNode != value)
                {
                    // BeginUpdate and EndUpdate bracket both colour changes so clearing the old
                    // highlight and drawing the new one happen in one repaint.
                    BeginUpdate();
                    if(hoverNode != null) 
                    {
                        MergeTreeNode oldNode =
                           FindMergeTreeNode(hoverNode);
                        
                        if(oldNode != null)
                        {
                            oldNode.Hover = false;
                        }
                    }
                    hoverNode = value;
                    if(hoverNode != null) 
                    {
                        MergeTreeNode newNode =
                            FindMergeTreeNode(hoverNode);
                        
                        if(newNode != null)
                        {
                            newNode.Hover = true;
                        }
                    }
                    EndUpdate();
                }
            }
        }

        private MergeTreeNode FindMergeTreeNode(MergeNode mergeNode)
        {
            // Each top-level node's subtree is searched in turn; a null argument or a MergeNode
            // with no tree node gives null.
            if(mergeNode != null)
            {
                foreach(MergeTreeNode treeNode in Nodes)
                {
                    MergeTreeNode result = treeNode.Find(mergeNode);

                    if(result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        protected override void WndProc(ref System.Windows.Forms.Message messg)
        {
            // Message number 20 is rewritten to 0 before base processing, so the base handler does
            // not act on it.
            if(20 == messg.Msg)
            {
                messg.Msg = 0;
            }
            base.WndProc (ref messg);
        }
        private Project root;
        private MergeNode selectedNode;
        private MergeNode hoverNode;
    }

    /// <summary>
    /// Encapsulates an event on a MergeTreeView
    /// </summary>
    public class MergeTreeEventArgs:EventArgs
    {
        private MergeNode node;

        internal MergeTreeEventArgs(MergeNode node)
        {
            this.node = node;
        }

        public MergeNode Node
        {
            get
            {
                return node;
            }
        }
    }
    /// <summary>
    /// Encapsulates a message on a MergeTreeView
    /// </summary>
    public class MessageEventArgs
    {
        private Core.Message message;
        private MergeTreeNode treeNode;
        /// <summary>
        /// Pairs a model message with the tree node whose MergeNode reported it, so handlers can
        /// locate the source in the tree.
        /// </summary>
        internal MessageEventArgs(MergeTreeNode treeNode, Core.Message message)
        {
            this.message = message;
            this.treeNode = treeNode;
        }
        public Core.Message Message
        {
            get
            {
                return message;
            }
        }
        public MergeTreeNode TreeNode
        {
            get
            {
                return treeNode;
            }
        }
    }
}
