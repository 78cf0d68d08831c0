/*
 * Maps TallComponents form-field types to this assembly's Field subclasses through
 * KitFieldTypeAttribute, so CreateField can wrap a document field in its matching merge node.
 */
using System;
using System.Collections;
using System.Reflection;

using TallComponents.PDF.Forms;
using TallComponents.PDF.Shapes.Fields;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Summary description for KitFieldTypeAttribute.
	/// </summary>
	internal class KitFieldTypeAttribute : Attribute
	{
		private readonly Type kitFieldType;

		public KitFieldTypeAttribute(Type kitFieldType)
		{
			this.kitFieldType = kitFieldType;
		}

		public Type KitfieldType { get { return kitFieldType; }}
	}

	/// <summary>
	/// Summary description for KitFieldMappings.
	/// </summary>
	internal class KitFieldMappings
	{
		/// <summary>
		/// Built once, when the class is first used, by scanning this assembly for the attribute.
		/// </summary>
		private static readonly Hashtable mappings = LoadMappings();
		private static readonly Type[] CONSTRUCTOR_TYPES = new Type[] {typeof(string)};

		/// <summary>
		/// Creates a new Field that is a mapping to the specified Kit Field. 
		/// </summary>
		internal static Field CreateField(TallComponents.PDF.Forms.Field kitField)
		{
			if(kitField!=null)
			{
				// Lookup uses the exact runtime type, so a subclass of a mapped type finds no
				// entry unless it is mapped itself; unmapped or null fields give null.
				Type fieldType = (Type) mappings[kitField.GetType()];

				if(fieldType!=null)
				{
					// Each mapped class needs a public constructor that takes one string, and it
					// receives the field's full name.
					ConstructorInfo constructorInfo = fieldType.GetConstructor(CONSTRUCTOR_TYPES);
					return (Field) constructorInfo.Invoke(new object[] {kitField.FullName});
				}
			}

			return null;
		}

		private static Hashtable LoadMappings()
		{
			Hashtable typeMap = new Hashtable();
			Assembly assembly = typeof(KitFieldMappings).Assembly;

			foreach(Type type in assembly.GetTypes())
			{
				object[] attributes = type.GetCustomAttributes(typeof(KitFieldTypeAttribute), false);
				foreach(KitFieldTypeAttribute attribute in attributes)
				{
					// Hashtable.Add throws on a duplicate key, so each field type may be claimed
					// by only one class.
					typeMap.Add(attribute.KitfieldType, type);
				}
			}

			return typeMap;
		}
	}
}
