/*
 * Mirrors one MergeNode and, through recursive construction, its whole subtree as tree nodes,
 * keeping the MergeNode in Tag. Each node subscribes to its MergeNode's child, message and rename
 * events, so additions, removals and renames in the model are replayed on the tree. onRemove must
 * run before a node is dropped so that it and its descendants unsubscribe again. Messages are
 * forwarded to the owning MergeTreeView, so a node must sit inside one when its MergeNode reports.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using GarbeNo.PDFMergician.Core;
using ArrayList = System.Collections.ArrayList;
using Rectangle = System.Drawing.Rectangle;

namespace GarbeNo.PDFMergician.Controls
{

    /// <summary>
    /// A tree node that shows a MergeNode and follows its changes.
    /// </summary>
    public class MergeTreeNode:TreeNode
    {
        private static int count = 0;
        private int id = -1;
        private bool hover = false;
        internal MergeTreeNode(MergeNode mergeNode)
        {
            // id takes the current count and then increments it, so the first node built gets 0,
            // the next 1, and so on across all instances.
            id = count++;
            Tag = mergeNode;
            setAppearance();

            int index = 0;
            // Existing children are wrapped first, in model order, so the subtree matches the
            // model before any change events are subscribed.
            foreach(MergeNode childNode in mergeNode.Children)
            {
                Nodes.Insert(index++, new MergeTreeNode(childNode));
            }

            mergeNode.Children.AfterChildAdded += new ChildEventHandler(onChildAdded);
            mergeNode.Children.AfterChildRemoved += new ChildEventHandler(onChildRemoved);
            mergeNode.Message += new Core.MessageEventHandler(onMessage);
            mergeNode.NameChanged += new NameChangedEventHandler(
                onRename);
        }

        private void setImageIndex(int index)
        {
            ImageIndex = SelectedImageIndex = index;
        }

        internal bool Hover
        {
            get
            {
                return hover;
            }
            set
            {
                if(hover != value)
                {
                    hover = value;
                    // Only a real change touches BackColor, so setting the same value again causes
                    // no repaint work.
                    BackColor = hover ? Color.Yellow : Color.White;
                }
            }
        }

        private void setAppearance()
        {
            MergeNode mergeNode = Tag as MergeNode;

            Text = mergeNode.Name;
            
            // The index comes from NodeTypeDescriptors, which returns -1 until its icon list has
            // been built; in that case the image index is left as it is.
            int iconIndex = mergeNode == null
                ? -1
                : NodeTypeDescriptors.GetNodeIconIndex(mergeNode);

            if(iconIndex >= 0)
            {
                setImageIndex(iconIndex);
            }
        }

        /// <summary>
        /// The cast requires this node to belong to a MergeTreeView, which then raises the message
        /// on its UI thread.
        /// </summary>
        private void onMessage(object sender, Core.MessageEventArgs args)
        {
            ((MergeTreeView )TreeView).fireMessage(this, args.Message);
        }

        private void onRename(object sender, NameChangedEventArgs args)
        {
            Text = args.Name;
        }

        private void onChildAdded(object sender, ChildEventArgs args)
        {
            MergeTreeNode child = new MergeTreeNode(args.Child);

            // args.Index is the child's position in the model, so inserting at the same index
            // keeps tree order and model order aligned.
            Nodes.Insert(args.Index, child);
            Expand();
            TreeView.SelectedNode = child;
            // New data and pdf's, start editing the name
            if(args.Child is Core.Data || args.Child is OutputDocument)
            {
                child.BeginEdit();
            }
        }

        internal void onRemove()
        {
            MergeNode mergeNode = Tag as MergeNode;

            // Children are detached first, depth first, so the whole subtree stops listening to
            // the model.
            foreach(MergeTreeNode treeNode in Nodes)
            {
                treeNode.onRemove();
            }

            // Removing a newly created delegate works because delegates compare equal when their
            // target and method match.
            mergeNode.Children.AfterChildAdded -= new ChildEventHandler(onChildAdded);
            mergeNode.Children.AfterChildRemoved -= new ChildEventHandler(onChildRemoved);
            mergeNode.Message -= new Core.MessageEventHandler(onMessage);
            mergeNode.NameChanged -= new NameChangedEventHandler(onRename);
        }

        private void onChildRemoved(object sender, ChildEventArgs args)
        {
            // The tree child at args.Index is detached before removal so its handlers no longer
            // reference the removed model node.
            MergeTreeNode child = Nodes[args.Index] as MergeTreeNode;
            child.onRemove();

            Nodes.RemoveAt(args.Index);
        }

        /// <summary>
        /// Finds the corresponding TreeNode for a particular MergeNode
        /// </summary>
        /// <param name="mergeNode">The MergeNode to find the TreeNode for</param>
        /// <returns>The corresponding TreeNode</returns>
        public MergeTreeNode Find(MergeNode mergeNode)
        {
            // Pre-order, depth-first search comparing Tag by reference; the first match wins, and
            // null means the MergeNode is not in this subtree.
            if(Tag == mergeNode)
            {
                return this;
            }
            foreach(MergeTreeNode treeNode in Nodes)
            {
                MergeTreeNode result = treeNode.Find(mergeNode);

                if(result != null)
                {
                    return result;
                }
            }
            return null;
        }

        internal MergeNode MergeNode
        {
            get
            {
                return (MergeNode)Tag;
            }
        }
    }
}
