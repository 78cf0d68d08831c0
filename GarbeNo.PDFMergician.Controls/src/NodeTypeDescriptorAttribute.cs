/*
 * Marks a class with the merge node type it edits and a NodeControlType, both read-only once set.
 * AllowMultiple lets one class be tagged for several node types.
 */
using System;


namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Associates a working area with the type of merge node it edits.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class NodeTypeDescriptorAttribute : Attribute
	{
		private readonly Type nodeType;
		private readonly NodeControlType nodeControlType;

		/// <summary>
		/// The one-argument form passes NodeControlType.Default as the control type.
		/// </summary>
		public NodeTypeDescriptorAttribute(Type nodeType) : this(nodeType, NodeControlType.Default)
		{
		}

		public NodeTypeDescriptorAttribute(Type nodeType, NodeControlType nodeControlType)
		{
			this.nodeType = nodeType;
			this.nodeControlType = nodeControlType;
		}

		public Type NodeType
		{
			get
			{
				return nodeType;
			}
		}

		public NodeControlType ControlType
		{
			get
			{
				return nodeControlType;
			}
		}
	}
}
