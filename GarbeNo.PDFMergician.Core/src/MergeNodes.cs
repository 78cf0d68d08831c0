using System;
using System.Collections;
using System.Security.Permissions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// <p>Collection of MergeNodes. (Designed to hide the use of an ArrayList)</p>
	/// </summary>
	public class MergeNodes : IEnumerable
	{
		public  event ChildEventHandler AfterChildAdded;
		public  event ChildEventHandler AfterChildRemoved;

		ArrayList nodes = new ArrayList();
		/// <summary>
		/// Set through Cancel. It stops Merge before the next child, and Cancel carries it down
		/// into every child's own collection.
		/// </summary>
		bool cancel = false;
		MergeNode parent;

		internal MergeNodes(MergeNode parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Removes all child nodes</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void Clear()
		{
			// Parents are cleared before the list is emptied. No AfterChildRemoved event is raised
			// here.
			foreach (MergeNode child in nodes)
			{
				child.SetParent(null);
			}

			nodes.Clear();
		}


		/// <summary>
		/// <p>Gets the number of child nodes</p>
		/// </summary>
		public int Count
		{
			get
			{
				return nodes.Count;
			}
		}

		/// <summary>
		/// Adds a node to the end of the collection.
		/// </summary>
		public void Add(object o)
		{
			// A value that is not a MergeNode becomes null, and InsertAt then fails when it sets
			// the parent.
			InsertAt(nodes.Count, o as MergeNode);
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Adds a node to the end of the collection.</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void Add(MergeNode node)
		{
			InsertAt(nodes.Count, node);
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Inserts a node at a specified place in the collection.</p>
		/// <p>Triggers the event <see cref="AfterChildAdded"/></p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void Insert(int index, MergeNode node)
		{
			InsertAt(index, node);
		}


		/// <summary>
		/// The node goes into the list first and then gets its parent, so handlers of
		/// AfterChildAdded see it at its index and attached.
		/// </summary>
		private void InsertAt(int index, MergeNode node)
		{
			nodes.Insert(index, node);
			node.SetParent(parent);

			if (AfterChildAdded != null)
			{
				AfterChildAdded(this, new ChildEventArgs(index, node));
			}
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Gets whether the collection contains a child with the specified name.</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public bool HasDirectChild(String name)
		{
			// Names are compared exactly and case-sensitively; only direct children are searched.
			foreach (MergeNode node in nodes)
			{
				if (node.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// <p>Returns the node with the specified name.</p>
		/// <p>Returns <b>null</b> if no child with the specified name is found.</p>
		/// </summary>
		public MergeNode this[String name]
		{
			get
			{
				// Returns the first match when several children share a name.
				foreach (MergeNode node in nodes)
				{
					if (node.Name == name)
					{
						return node;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// <p>Returns the node at the specified index.</p>
		/// </summary>
		public MergeNode this[int index]
		{
			get
			{
				return nodes[index] as MergeNode;
			}
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Removes the node at the specified index from the collection.</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void RemoveAt(int index)
		{
			Remove(nodes[index] as MergeNode);
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Removes the specified node from the collection.</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void Remove(MergeNode node)
		{
			// The index is taken before the node is removed, so the event reports where the node
			// used to be; it is -1 when the node was not a child.
			int index = nodes.IndexOf(node);
			node.SetParent(null);
			nodes.Remove(node);

			if (AfterChildRemoved != null)
			{
				AfterChildRemoved(this, new ChildEventArgs(index, node));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}

		internal void Merge()
		{
			foreach (MergeNode node in nodes)
			{
				// Checked before each child, so a cancel raised while a child merges stops the
				// siblings that follow it.
				if (cancel)
				{
					break;
				}
				node.Merge();
			}
		}

		/// <summary>
		/// Only the single child branch that holds the target is previewed. Nodes that are not in
		/// that branch are skipped.
		/// </summary>
		public void Preview(MergeNode mergeNode)
		{
			foreach (MergeNode node in nodes)
			{
				if (node.Equals(mergeNode) || node.HasChild(mergeNode))
				{
					node.Preview(mergeNode);
					break;
				}
			}
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Returns true of the specified node is a child in the tree or part of this collection.</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public bool HasChild(MergeNode mergeNode)
		{
			// Searches the whole subtree, depth first.
			foreach (MergeNode node in nodes)
			{
				if (node.Equals(mergeNode))
				{
					return true;
				}
				if (node.HasChild(mergeNode))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// <p><b>[StrongNameIdentityPermission(LinkDemand)]</b></p>
		/// <p>Cancels or restore merging of this collection</p>
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200" +

			"000024000052534131000400000100010021" +
			"9A2A3BDEB87A61BBCF11F1BD6677788BEA11" +
			"9DBC888A00FA3EE0222F49588D17E70D3EF2" +
			"1BBBDF7FED581DFB76FE75A3E57E83B07FD3" +
			"CECAA53F0DB222B00A1A26B99782E6035304" +
			"BA89F8EC3FFD50BFA854776DB2615A11BA19" +
			"AC2AF6188F89EFB5EA6DEECD7036B884919B" +
			"FA83FDDE5C4CF6A60A1EAE6CA23891FF4310" +
			"B5")]
		public void Cancel(bool cancel)
		{
			// The flag goes down the whole subtree, so every nested collection stops too, and
			// passing false lets them all merge again.
			this.cancel = cancel;
			foreach (MergeNode node in nodes)
			{
				node.Children.Cancel(cancel);
			}
		}

		/// <summary>
		/// <p>Gets if this collection is is cancelled.</p>
		/// </summary>
		public bool Cancelled
		{
			get
			{
				return cancel;
			}
		}
	}
}
