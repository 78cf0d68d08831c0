/*
 * Holds one named, typed project parameter. Every setter except Value marks the owning project
 * dirty once setProject has linked it. Value converts each assigned value to the CLR type matching
 * Type.
 */
namespace GarbeNo.PDFMergician.Core
{
	using System;
	using System.ComponentModel;
	using TallComponents.PDF;
	using GarbeNo.PDFMergician.Expressions;
	using System.Xml.Serialization;

	public class Parameter
	{
		string name;
		ParameterType type;
		/// <summary>
		/// The default starts as an empty string rather than null.
		/// </summary>
		object defaultValue = "";
		object currentValue;
		bool required;
		bool prompt;
		Project project;

		public Parameter()
		{
		}

		#region Properties
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				setDirty();
			}
		}

		public ParameterType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				setDirty();
			}
		}

		public bool Required
		{
			get
			{
				return required;
			}
			set
			{
				required = value;
				setDirty();
			}
		}

		public bool Prompt
		{
			get
			{
				return prompt;
			}
			set
			{
				prompt = value;
				setDirty();
			}
		}

		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
				setDirty();
			}
		}

		/// <summary>
		/// Value holds only the runtime value and is not serialized with the project.
		/// </summary>
		[XmlIgnore]
		public object Value
		{
			get
			{
				return currentValue;
			}
			set
			{
				// Example: with Type number, assigning "42" stores Int64 42. A Type outside these
				// cases leaves type null, and ChangeType then throws.
				Type type = null;
				switch (Type)
				{
					case ParameterType.boolean:
						type = typeof(System.Boolean);
						break;
					case ParameterType.date:
					case ParameterType.time:
						type = typeof(System.DateTime);
						break;
					case ParameterType.fractional:
						type = typeof(System.Double);
						break;
					case ParameterType.number:
						type = typeof(System.Int64);
						break;
					case ParameterType.text:
						type = typeof(System.String);
						break;
				}
				currentValue = System.Convert.ChangeType(value, type);
			}
		}
		#endregion

		/// <summary>
		/// Called by Parameters.Add; until then, setDirty does nothing.
		/// </summary>
		internal void setProject(Project project)
		{
			this.project = project;
		}

		private void setDirty()
		{
			if (project != null)
			{
				project.SetDirty();
			}
		}
	}
}
