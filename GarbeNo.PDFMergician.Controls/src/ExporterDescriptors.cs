using System;
using System.Collections;
using System.Reflection;

using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Class for finding all ExporterDescriptorAttribute attributes
	/// </summary>
	public class ExporterDescriptors
	{
		public ExporterDescriptors()
		{
		}
		
		#region Methods
		
		/// <summary>
		/// Returns the control for the control type and the export type
		/// </summary>
		/// <param name="controlType">The control type</param>
		/// <param name="exporterType">The export type</param>
		/// <returns>The settings control or null if none is found</returns>
		public static ExporterSettingsControl GetControl(NodeControlType controlType, Type exporterType)
		{
			LoadControls();
			ExporterSettingsControl control = GetControls(controlType)[exporterType] as ExporterSettingsControl;
			// A top level lookup with no match falls back to the default control for the same
			// exporter type.
			if(control == null && controlType == NodeControlType.TopLevel) {
				control = GetControls(NodeControlType.Default)[exporterType] as ExporterSettingsControl;
			}
			return control;
		}
		
		private static void LoadControls()
		{
			if(!loaded) {
				Hashtable cacheInstances = new Hashtable();
				foreach(TypeInfo ti in descriptors) {
					try {
						// One control instance is shared by every attribute on the same type, so a
						// type described for several exporters or levels is built only once.
						object cacheValue = cacheInstances[ti.controlType];
						if(cacheValue == null) {
							cacheValue = ti.controlType.GetConstructor(Type.EmptyTypes).Invoke(null);
							cacheInstances.Add(ti.controlType, cacheValue);
						}
						ExporterSettingsControl settingsControl = (ExporterSettingsControl)cacheValue;
						// A second attribute with the same level and exporter type makes Add
						// throw, and that pairing is skipped.
						GetControls(ti.attribute.ControlType).Add(ti.attribute.ExporterType, settingsControl);
					} catch(Exception e) {
						if(e.InnerException != null) {
							e = e.InnerException;
						}
						System.Diagnostics.Trace.WriteLine(e.ToString());
					}
				}
				// Set even when some descriptors failed, so failed controls are never retried.
				loaded = true;
			}
		}
		
		/// <summary>
		/// Gets all controls kept in the cache
		/// </summary>
		private static Hashtable GetControls(NodeControlType controlType)
		{
			switch(controlType) {
				case NodeControlType.TopLevel:
					return topLevelControls;
				// Every level other than TopLevel shares the default table.
				default:
					return defaultControls;
			}
		}
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Gets an array of all exporter types supported by this assembly
		/// </summary>
		public static Type[] SupportedExportTypes
		{
			get {
				ArrayList export = new ArrayList();
				foreach(TypeInfo ti in descriptors) {
					// An exporter type with both a default and a top level control is listed once.
					if(!export.Contains(ti.attribute.ExporterType)) {
						export.Add(ti.attribute.ExporterType);
					}
				}
				return (Type[])export.ToArray(typeof(Type));
			}
		}
		#endregion
		
		#region Private methods
		
		/// <summary>
		/// Gets all the <see cref="GarbeNo.PDFMergician.Controls.ExporterDescriptorAttribute" /> for the current <see cref="System.Reflection.Assembly" />.
		/// </summary>
		private static IList ReadDescriptors()
		{
			IList list = new ArrayList();
			Assembly assembly = typeof(ExporterDescriptors).Assembly;
			foreach(Type type in assembly.GetTypes()) {
				//get the attribute
				object[] attributes = type.GetCustomAttributes(typeof(ExporterDescriptorAttribute), false);
				foreach(ExporterDescriptorAttribute eda in attributes) {
					list.Add(new TypeInfo(type, eda));
				}
			}
			return list;
		}
		#endregion
		
		#region Member variables
		/// <summary>
		/// Read once when the class is first used; GetTypes throws if any type in the assembly
		/// cannot be loaded.
		/// </summary>
		private static readonly IList descriptors = ReadDescriptors();
		
		
		/// <summary>
		/// Default settings controls
		/// </summary>
		private static readonly Hashtable defaultControls = new Hashtable();
		
		/// <summary>
		/// Top level settings controls
		/// </summary>
		private static readonly Hashtable topLevelControls = new Hashtable();
		
		/// <summary>
		/// True if the settings controls have been loaded
		/// </summary>
		private static bool loaded = false;
		#endregion
		
		#region Inner classes
		
		/// <summary>
		/// Pairs a control type with its exporter descriptor attribute
		/// </summary>
		private class TypeInfo
		{
			public readonly Type controlType;
			public readonly ExporterDescriptorAttribute attribute;
			
			public TypeInfo(Type controlType, ExporterDescriptorAttribute attribute)
			{
				this.controlType = controlType;
				this.attribute = attribute;
			}
		}
		#endregion
	}
}
