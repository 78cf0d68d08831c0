using System;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Associates an exporter settings control with the exporter type it edits, at the default
	/// control level.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ExporterDescriptorAttribute : Attribute
	{
		private readonly Type exporterType;

		public ExporterDescriptorAttribute(Type exporterType)
		{
			this.exporterType = exporterType;
		}

		public Type ExporterType
		{
			get { return exporterType; }
		}

		public NodeControlType ControlType
		{
			get { return NodeControlType.Default; }
		}
	}
}
