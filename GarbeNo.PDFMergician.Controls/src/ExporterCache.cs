using System;
using System.Collections;

using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Keeps one exporter instance per exporter type
	/// </summary>
	internal class ExporterCache
	{
		private readonly Hashtable exporters = new Hashtable();
		
		internal ExporterCache()
		{
		}
		
		/// <summary>
		/// Gets the exporter
		/// </summary>
		/// <param name="exporterType">The exporter type</param>
		/// <returns>The exporter of the exporter type</returns>
		public Exporter GetExporter(Type exporterType)
		{
			// A missing entry or a stored value that is not an Exporter both create a new instance
			// here.
			Exporter exporter = exporters[exporterType] as Exporter;
			if(exporter == null) {
				// The exporter type needs a public parameterless constructor, or GetConstructor
				// returns null and the call throws.
				exporter = (Exporter)exporterType.GetConstructor(Type.EmptyTypes).Invoke(null);
				exporters.Add(exporterType, exporter);
			}
			return exporter;
		}
		
		/// <summary>
		/// Changes the exporter settings
		/// </summary>
		/// <param name="exporter">The new exporter</param>
		public void SetExporter(Exporter exporter)
		{
			if(exporter != null) {
				// Overwrites any cached instance of the same runtime type, so later GetExporter
				// calls return this one.
				exporters[exporter.GetType()] = exporter;
			}
		}
	}
}
