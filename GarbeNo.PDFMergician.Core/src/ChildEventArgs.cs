/*
 * Event data giving the position and node of a child added to or removed from a MergeNodes
 * collection.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public class ChildEventArgs
	{
		int index;
		MergeNode child;

		internal ChildEventArgs(int index, MergeNode child)
		{
			this.index = index;
			this.child = child;
		}

		public MergeNode Child
		{
			get
			{
				return child;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}
	}
}
