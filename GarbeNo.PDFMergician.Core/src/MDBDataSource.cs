using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Provides a data source from an .mdb file. Uses the OleDb interface for doing the actual correspondence with the 
	/// .mdb file.
	/// </summary>
	public class MDBDataSource : OleDbDataSource
	{
		private ComplexTextExpression file;
		private ComplexTextExpression connectionString;

		public MDBDataSource()
		{
		}
	
		private bool header = true;
		
		/// <summary>Sets or returns if the mdb file has a header.</summary>
		public bool Header
		{
			get { return this.header; }
			set
			{
				this.header = value;
			}
		}

		/// <summary>Sets or returns the mdb file.</summary>
		public ComplexTextExpression File
		{
			get { return this.file; }
			set 
			{ 
				this.file = value;
			}
		}

		/// <summary>
		/// Creates missing expressions on first use so the editor always gets three non-null
		/// entries in the order file, connection string, command.
		/// </summary>
		internal override Expression[] getExpressions()
		{
			if (this.file == null) 
			{
				this.file = new ComplexTextExpression(data);
			}
			if (this.ConnectionString == null) 
			{
				this.ConnectionString = new ComplexTextExpression(data);
			}
			if (this.commandText == null) 
			{
				this.commandText = new SQLExpression(data);
			}

			Expression[] returnValue = new Expression[3];
			returnValue[0] = this.file;
			returnValue[1] = this.ConnectionString;
			returnValue[2] = this.commandText;

			return returnValue;
		}

		/// <summary>
		/// {0} is the .mdb path. The Header flag is not part of this template.
		/// </summary>
		private const string TEMPLATE = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; User Id=admin;Password=";

		/// <summary>Sets or returns the connection string to the data source.</summary>
		public override ComplexTextExpression ConnectionString
		{
			get
			{ 
				// The text is rebuilt from File on every read, so any text assigned directly is
				// overwritten. With no File the text stays as it is.
				this.updateConnectionString();
				return this.connectionString; 
			}
			set 
			{
				this.connectionString = value;
				this.setDirty();
			}
        }

        private void updateConnectionString()
        {
			if (this.connectionString != null && this.file != null) 
			{ 
				this.connectionString.Text = string.Format(TEMPLATE, this.file.Text);
			}
        }
	}
}
