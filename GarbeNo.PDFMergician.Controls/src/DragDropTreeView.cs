/*
 * Extends a TreeView so nodes whose Tag is a MergeNode can be reordered, nested or copied by
 * dragging. During drag-over, the cursor's height within the node under it picks a drop place
 * above, inside or below. updateNodeMap records that place in newParent and newIndex, and a marker
 * made of triangles and a line is painted directly onto the control. On drop, the MergeNode is
 * either removed from its old parent's Children (move) or deep-cloned (copy), then inserted at the
 * recorded place. A timer expands a node the cursor rests on, and the view scrolls toward the half
 * the cursor is in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls 
{
	public class DragDropTreeView : TreeView
	{
		/// <summary>
		/// Milliseconds (the Timer.Interval unit) the cursor must rest over one node during a drag
		/// before hoverTimer expands it.
		/// </summary>
		private const int HOVER_INTERVAL = 1000;
    
		/*
		 * Handle the TreeNode hovering to be able to expand collapsed 
		 * nodes when dragging a node over it, also the MergeNode.
		 */
		private int newIndex; 
		/// <summary>
		/// Together with newIndex, this is the drop target set by updateNodeMap during drag-over
		/// and read by onDragDrop. Null means there is no valid target, so a drop does nothing.
		/// </summary>
		private MergeNode newParent; 
		private Timer hoverTimer;
		private TreeNode hoverNodeOver = null;

		/// <summary>
		/// The countdown restarts only when the hovered node changes, so repeated drag-over events
		/// over the same node do not reset it. Setting null stops the timer.
		/// </summary>
		private TreeNode HoverNode
		{
            get
			{ 
				return hoverNodeOver; 
			}
			set
			{ 
				if (hoverNodeOver != value)
				{
					hoverNodeOver = value;
					if (hoverNodeOver == null)
					{
						hoverTimer.Stop();
					}
					else
					{
						hoverTimer.Interval = HOVER_INTERVAL;
						hoverTimer.Start();
					}
				}
			}
		}
    
		/// <summary>
		/// The area of the last painted marker. It is invalidated when the marker moves, so the old
		/// marker gets erased.
		/// </summary>
		private Rectangle prevInsertionArea;
		/// <summary>
		/// The marker polygons. Null means that part is not painted; an inside drop uses only the
		/// right triangle.
		/// </summary>
		private Point[] leftTriangle;
		private Point[] rightTriangle;

		public DragDropTreeView()
		{
			// set up event handlers
			DragOver += new DragEventHandler(onDragOver);
			DragEnter += new DragEventHandler(onDragEnter);
			ItemDrag += new ItemDragEventHandler(onItemDrag);      
			DragDrop += new DragEventHandler(onDragDrop);      
      	  
			// set up the timer to handle the hover delay
			hoverTimer = new Timer();
			hoverTimer.Tick += new EventHandler(hoverTimer_Tick);
		}
    
		private void onItemDrag(object sender, ItemDragEventArgs e)
		{
			// Starts the drag with the TreeNode itself as the data. Whether Copy or Move applies
			// is decided by the drag-enter and drag-over handlers.
			DoDragDrop(e.Item, (DragDropEffects.Copy | DragDropEffects.Move));
		}

		private void onDragEnter(object sender, DragEventArgs e)
		{
			// In KeyState, bit 8 is Ctrl and bit 1 is the left mouse button. Ctrl held during a
			// left-button drag copies; anything else moves.
			e.Effect = (e.KeyState & (8+1)) == (8+1) ? 
				DragDropEffects.Copy : 
				DragDropEffects.Move;
		}

		private void onDragDrop (object sender, DragEventArgs e)
		{
			HoverNode = null;
			HideInsertion();
			if (newParent != null) 
			{
				newParent.Log(Severity.Info, "Dropped on " + newParent.Name);
			}
			// Without a recorded target nothing changes. This includes drops above or below root
			// nodes, because their parent, and so newParent, is null.
			if (e.Data.GetDataPresent(typeof(MergeTreeNode)) && newParent != null)
			{
				TreeNode treeNodeDropped = e.Data.GetData(typeof(MergeTreeNode)) as TreeNode;
				int prevIndex = treeNodeDropped.Index;
				MergeNode nodeDropped = treeNodeDropped.Tag as MergeNode;
				MergeNode prevParent = nodeDropped.Parent;
				if (newParent.IsChildAllowed(nodeDropped))
				{
					if (e.Effect == DragDropEffects.Move)
					{
						prevParent.Children.Remove(nodeDropped);
						prevParent.Log(Severity.Info, "Removed " + nodeDropped.Name + " from " + prevParent.Name);
						// Removing the node first shifts later siblings down by one. Example: with
						// children [A,B,C], moving A below C gives newIndex 3; after the removal
						// the list is [B,C], so the index becomes 2, which is the end.
						if (prevParent == newParent && prevIndex < newIndex)
						{
							newIndex--;
						}
					}
					else
					{
						// A copy leaves the original in place and inserts a deep clone instead.
						nodeDropped = nodeDropped.DeepClone();
					}
					newParent.Children.Insert(newIndex, nodeDropped);
					newParent.Log(Severity.Info, "Inserted " + nodeDropped.Name + " to " + newParent.Name + " at " + newIndex);
				}
			}
			// Cleared so that a later drop needs a fresh drag-over to set a target.
			newParent = null;
		}   
      
		private bool isMovingOverChild(TreeNode moving, TreeNode over)
		{
			// Walks up from over and returns true when moving is a proper ancestor of over, which
			// blocks dropping a node into its own subtree. The case where over equals moving is
			// handled by onDragOver instead.
			for (TreeNode parent = over; parent.Parent != null; parent = parent.Parent)
			{
				if (parent.Parent == moving)
				{
					return true;
				}
			}
			return false;
		}
    
		/// <summary>
		/// Offset from the top of the node
		/// </summary>
		/// <param name="over"></param>
		/// <returns></returns>
		private int getOffset(TreeNode over)
		{
			Point pointInTreeView = PointToClient(Cursor.Position);
			return pointInTreeView.Y - over.Bounds.Top;
		}

		/// <summary>
		/// Returns whether we are moving over the upper half of the TreeNode
		/// </summary>
		/// <param name="over"></param>
		/// <returns></returns>
		private bool movingOverUpperHalf(TreeNode over)
		{
			return getOffset(over) < over.Bounds.Height/2;
		}

		/// <summary>
		/// With an 18-pixel row, offsets below 6 are the upper third and offsets above 18-6=12 the
		/// lower third. Offsets from 6 to 12 count as inside.
		/// </summary>
		private bool movingOverUpperThird(TreeNode over)
		{
			return getOffset(over) < over.Bounds.Height/3;
		}
    
		private bool movingOverLowerThird(TreeNode over)
		{
			return getOffset(over) > over.Bounds.Height-over.Bounds.Height/3;
		}
      
		private bool movingOverPotentialParent(TreeNode moving, TreeNode over)
		{
			return true;
		}

		private enum DropPosition { Above, Inside, Below }

		/// <summary>
		///   Sets up the newParent and newIndex variables depending on the 
		///   drop position. Returns false if the position did not change
		/// </summary>
		private bool updateNodeMap(TreeNode over, DropPosition position)
		{
			// The previous target is kept so the caller redraws the marker only when the target
			// actually changes.
			MergeNode prevParent = newParent;
			int prevIndex = newIndex;
			switch (position)
			{
				case DropPosition.Above:
					// Drop above
					newParent = over.Parent != null ? over.Parent.Tag as MergeNode : null; 
					newIndex = over.Index;
					break;
          
				case DropPosition.Inside:
					// Drop inside
					newParent = over.Tag as MergeNode;
					newIndex = 0;
					break;
          
				case DropPosition.Below:
					// Drop below
					newParent = over.Parent != null ? over.Parent.Tag as MergeNode : null; 
					// Example: below a node at index 2, the drop inserts at index 3.
					newIndex = over.Index+1;
					break;
			}
			return newParent != prevParent || newIndex != prevIndex;
		}

		private void drawInsertionAbove(TreeNode over)
		{
			drawInsertion(over, over.Bounds.Top);
		}    
		private void drawInsertionBelow(TreeNode over)
		{
			drawInsertion(over, over.Bounds.Bottom);
		}

		private void drawInsertion(TreeNode over, int y)
		{
			// The marker starts to the left of the node's icon, by the icon width plus 8 pixels,
			// and ends 4 pixels short of the client area's right edge.
			int leftWidth = ImageList.Images[over.ImageIndex].Size.Width + 8;
			int left = over.Bounds.Left - leftWidth;
			int right = ClientRectangle.Width - 4;
			// Each five-point polygon is a small triangle whose tip, point [2], faces inward.
			// PaintInsertion joins the two tips with a line.
			leftTriangle = new Point[5] {
				new Point(left,   y-4), 
				new Point(left,   y+4), 
				new Point(left+4, y),
				new Point(left+4, y-1),
				new Point(left,   y-5)
			};
			rightTriangle = new Point[5] {
				new Point(right,   y-4), 
				new Point(right,   y+4), 
				new Point(right-4, y),
				new Point(right-4, y-1),
				new Point(right,   y-5)
			};
			Rectangle insertionRect = new Rectangle(
				left, y-5, right, y+4
			);
			UpdateInsertionRectangle(insertionRect);
		}
    
		private void drawInsertionInside(TreeNode over)
		{
			// An inside drop is marked by a single triangle 6 pixels past the node's right edge,
			// at its vertical middle, with no line.
			int right = over.Bounds.Right + 6;
			int y = over.Bounds.Y+over.Bounds.Height/2; 
			leftTriangle = null;
			rightTriangle = new Point[5] {
				new Point(right,   y-4), 
				new Point(right,   y+4), 
				new Point(right-4, y),
				new Point(right-4, y-1),
				new Point(right,   y-5)
			};
			Rectangle insertionRect = new Rectangle(right-4, y-5, right, y+4);
			UpdateInsertionRectangle(insertionRect);
		}

		/// <summary>
		/// Tries to find the parent of the given node depending on the 
		/// mouse position
		/// </summary>
		private TreeNode findParentOver(TreeNode nodeOver)
		{
			TreeNode newParent = nodeOver;
			// Only the last child of a parent can be retargeted. Dropping below it with the cursor
			// left of its text means dropping below an ancestor instead.
			if (newParent.Parent != null && newParent.Index == newParent.Parent.Nodes.Count-1)
			{
				Point pointInTreeView = PointToClient(Cursor.Position);
				int pos = pointInTreeView.X;
				if (pos < newParent.Bounds.Left)
				{
					newParent = newParent.Parent;
					// Keeps climbing while the cursor is at or left of the ancestor's icon,
					// stopping at a root. A cursor left of both the child's text and its parent's
					// icon picks the grandparent.
					while (pos <= newParent.Bounds.Left-ImageList.Images[newParent.ImageIndex].Size.Width && newParent.Parent != null)
					{
						newParent = newParent.Parent;
					}
				}
			}
			return newParent;
		}

		private void onDragOver(object sender, DragEventArgs e)
		{
			// update the dragging effect
			e.Effect = (e.KeyState & (8+1)) == (8+1) ? 
				DragDropEffects.Copy : 
				DragDropEffects.Move;

			Point pointInTreeView = PointToClient(Cursor.Position);
			TreeNode nodeOver = GetNodeAt(pointInTreeView);
			// Only MergeTreeNode data is handled. Other data leaves treeNodeMoving null, and no
			// marker is shown.
			TreeNode treeNodeMoving = e.Data.GetData(typeof(MergeTreeNode)) as TreeNode;
      
			// Every drag-over reports the node under the cursor, which feeds the hover-expand
			// timer.
			HoverNode = nodeOver;

			// whether we should scroll
			ScrollIfNeccesary(pointInTreeView, nodeOver);

			// Over the dragged node itself, only a last child goes further, so it can still be
			// dropped above itself or moved out below to an ancestor. Otherwise the event leaves
			// the target and marker as they were.
			if (nodeOver != null && treeNodeMoving != null)
			{
				// make sure we're not doing anything pointless
				if (nodeOver != treeNodeMoving || (nodeOver != null && nodeOver.Parent != null && nodeOver.Index == nodeOver.Parent.Nodes.Count-1))
				{
					if (isMovingOverChild(treeNodeMoving, nodeOver))
					{
						// do not allow to drop on child
						HideInsertion();
						newParent = null;
					}
					else 
					{
						// check if the mouse is over a possible parent, just in case it's
						// on the edge. Not that it matters, but it makes it easier for the 
						// user
						if (!movingOverPotentialParent(treeNodeMoving, nodeOver))
						{
							if (movingOverUpperHalf(nodeOver))
							{
								if (updateNodeMap(nodeOver, DropPosition.Above))
								{
									drawInsertionAbove(nodeOver);
								}
							}
							else
							{
								nodeOver = findParentOver(nodeOver);
								if (updateNodeMap(nodeOver, DropPosition.Below))
								{
									drawInsertionBelow(nodeOver);
								}
							}
						}
						else
						{
							if (movingOverUpperThird(nodeOver))
							{
								if (updateNodeMap(nodeOver, DropPosition.Above))
								{
									drawInsertionAbove(nodeOver);
								}
							}
							else if (movingOverLowerThird(nodeOver))
							{
								nodeOver = findParentOver(nodeOver);
								if (updateNodeMap(nodeOver, DropPosition.Below))
								{
									drawInsertionBelow(nodeOver);
								}
							}
							else
							{
								// Dropping a node inside itself is refused without touching the
								// current target or marker.
								if (treeNodeMoving == nodeOver) 
								{
									return;
								}
								if (updateNodeMap(nodeOver, DropPosition.Inside)) 
								{
									drawInsertionInside(nodeOver);
								}
							}
						}
					}
				}
			}
		}
      
		private void ScrollIfNeccesary(Point pt, TreeNode nodeOver)
		{
			if (nodeOver == null)
			{
				return;
			}
			TreeNode node = null;
			// The distance from the bottom edge picks the direction. With Height 200, Y=150 gives
			// a distance of 50, which is the lower half, so the next node is revealed; Y=30 gives
			// 170, the upper half, so the previous node is revealed.
			int dist = this.Height - pt.Y;
			if (dist < this.Height/2 && dist > 0)
			{
				node = nodeOver.NextVisibleNode;
			}
			else if (dist > this.Height/2 && dist < this.Height)
			{
				node = nodeOver.PrevVisibleNode;
			}
			if (node != null)
			{
				// Comparing the node's position before and after EnsureVisible shows whether the
				// view scrolled. Only then is a full Refresh needed; it erases the marker, which
				// PaintInsertion then restores.
				Point prev = nodeOver.Bounds.Location;
				node.EnsureVisible();
				Point after = nodeOver.Bounds.Location;
				if (!prev.Equals(after))
				{
					Refresh();
				}
				PaintInsertion();
			}
		}
            
		private void PaintInsertion()
		{
			// Draws directly onto the control rather than in a paint handler, so any repaint
			// erases the marker and callers must paint it again.
			if (rightTriangle != null)
			{
				using (Graphics g = this.CreateGraphics())
				{
					g.FillPolygon(Brushes.Black, rightTriangle);
					if (leftTriangle != null)
					{
						g.FillPolygon(Brushes.Black, leftTriangle);
						using (Pen pen = new Pen(Color.Black, 2))
						{
							g.DrawLine(pen, leftTriangle[2], rightTriangle[2]);
						}
					}
				}
			}
		}
    
		private void UpdateInsertionRectangle(Rectangle newInsertionArea)
		{
			// When the area changes, the old area is invalidated so its marker gets erased, and
			// the new area is remembered.
			if (prevInsertionArea != newInsertionArea)
			{
				Invalidate(prevInsertionArea);
				prevInsertionArea = newInsertionArea;
			}
			PaintInsertion();
		}

		private void HideInsertion()
		{
			leftTriangle = null;
			rightTriangle = null;
			// Passing an empty area invalidates the old marker region and stores the empty area as
			// the current one.
			UpdateInsertionRectangle(new Rectangle(0, 0, 0, 0));
		}

		// TreeNode hovering, to expand collapsed nodes
		private void hoverTimer_Tick(object sender, EventArgs e)
		{
			// Expanding also clears HoverNode, which stops the timer, so each rest over a node
			// triggers one expansion.
			if (HoverNode != null) 
			{
				HoverNode.Expand();
				HoverNode = null;
			}
		}
	}
}
