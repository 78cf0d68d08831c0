using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Base panel for editing the settings of a data source.
	/// </summary>
	public class DataSourceSettingsControl : System.Windows.Forms.UserControl
	{
		private DataSource dataSource;
		private string description = "";
		private string title = "";

		/// <summary>
		/// A non-null data source reloads the panel through refresh.
		/// </summary>
		public DataSource DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = value;
				if(dataSource != null)
				{
					refresh();
				}
			}
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Override to load the controls from DataSource; called only once it is non-null.
		/// </summary>
		protected virtual void refresh()
		{
		}
	}
}
