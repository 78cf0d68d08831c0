using System;
using System.Collections;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Finds the DataSourceDescriptorAttribute of this assembly: one shared settings control per
	/// data source type.
	/// </summary>
	public class DataSourceDescriptors
	{
		#region Methods

		/// <summary>
		/// Returns the settings control for the data source type, or null if none is registered.
		/// </summary>
		public static DataSourceSettingsControl GetControl(Type dataSourceType)
		{
			LoadControls();
			return controls[dataSourceType] as DataSourceSettingsControl;
		}

		private static void LoadControls()
		{
			if(!loaded)
			{
				Hashtable instances = new Hashtable();
				foreach(TypeInfo ti in descriptors)
				{
					try
					{
						object instance = instances[ti.controlType];
						if(instance == null)
						{
							instance = ti.controlType.GetConstructor(Type.EmptyTypes).Invoke(null);
							instances.Add(ti.controlType, instance);
						}
						// A second control for the same data source type throws in Add and is skipped.
						controls.Add(ti.attribute.DataSourceType, (DataSourceSettingsControl)instance);
					}
					catch(Exception)
					{
					}
				}
				loaded = true;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Distinct data source types, in the order the descriptors were found.
		/// </summary>
		public static Type[] SupportedDataSourceTypes
		{
			get
			{
				ArrayList types = new ArrayList();
				foreach(TypeInfo ti in descriptors)
				{
					if(!types.Contains(ti.attribute.DataSourceType))
					{
						types.Add(ti.attribute.DataSourceType);
					}
				}
				return (Type[])types.ToArray(typeof(Type));
			}
		}
		#endregion

		#region Private methods

		private static IList ReadDescriptors()
		{
			IList list = new ArrayList();
			foreach(Type type in typeof(DataSourceDescriptors).Assembly.GetTypes())
			{
				foreach(DataSourceDescriptorAttribute attribute in type.GetCustomAttributes(typeof(DataSourceDescriptorAttribute), false))
				{
					list.Add(new TypeInfo(type, attribute));
				}
			}
			return list;
		}
		#endregion

		#region Member variables

		private static readonly IList descriptors = ReadDescriptors();
		private static readonly Hashtable controls = new Hashtable();
		private static bool loaded = false;
		#endregion

		#region Inner classes

		private class TypeInfo
		{
			public readonly Type controlType;
			public readonly DataSourceDescriptorAttribute attribute;

			public TypeInfo(Type controlType, DataSourceDescriptorAttribute attribute)
			{
				this.controlType = controlType;
				this.attribute = attribute;
			}
		}
		#endregion
	}
}
