/*
 * Event data pairing a merge node with a path string; it can only be created inside the assembly
 * because the constructor is internal.
 */
using System;

namespace GarbeNo.PDFMergician.Core
{
	public class DocumentEventArgs : EventArgs
	{
		private String path;
		private MergeNode node;

		internal DocumentEventArgs(MergeNode node, String path)
		{
			this.path = path;
			this.node = node;
		}

		public String Path
		{
			get
			{
				return path;
			}
		}

		public MergeNode MergeNode
		{
			get
			{
				return node;
			}
		}
	}
}
