using System;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Associates a settings control with the type of data source it edits.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DataSourceDescriptorAttribute : Attribute
	{
		private readonly Type dataSourceType;

		public DataSourceDescriptorAttribute(Type dataSourceType)
		{
			this.dataSourceType = dataSourceType;
		}

		public Type DataSourceType
		{
			get { return dataSourceType; }
		}
	}
}
