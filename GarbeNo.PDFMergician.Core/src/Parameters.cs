/*
 * An ordered list of Parameter objects belonging to one project. Add links each parameter to that
 * project, and Add, Remove and Clear mark the project dirty.
 */
namespace GarbeNo.PDFMergician.Core
{
	using System;
	using System.Collections;

	public class Parameters : IEnumerable
	{
		Project project;

		ArrayList parameters = new ArrayList();

		/// <summary>
		/// The project is required, since Add, Remove and Clear all call project.SetDirty.
		/// </summary>
		internal Parameters(Project project)
		{
			setProject(project);
		}

		public void Clear()
		{
			parameters.Clear();
			project.SetDirty();
		}

		public int Count
		{
			get
			{
				return parameters.Count;
			}
		}

		public void Add(object o)
		{
			// Casts with "as", so a non-Parameter argument reaches Add(Parameter) as null.
			this.Add(o as Parameter);
		}

		public void Add(Parameter parameter)
		{
			parameters.Add(parameter);
			parameter.setProject(project);
			project.SetDirty();
		}

		public Parameter Find(string name)
		{
			foreach (Parameter parameter in parameters)
			{
				// Names match case-insensitively. Duplicates are allowed, and the earliest added
				// match is returned.
				if (parameter.Name.ToLower() == name.ToLower())
				{
					return parameter;
				}
			}
			return null;
		}

		public void Remove(Parameter parameter)
		{
			parameters.Remove(parameter);
			project.SetDirty();
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		#endregion

		internal void setProject(Project project)
		{
			this.project = project;
		}
	}
}
