using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Provides a data source from an Excel file.
	/// </summary>
	public class XLSDataSource :OleDbDataSource
	{
		private ComplexTextExpression file;
		private ComplexTextExpression connectionString;

		public XLSDataSource()
		{
		}
	
		private bool header = true;
		
		/// <summary>Sets or returns if the xls file has a header.</summary>
		public bool Header
		{
			get { return this.header; }
			set
			{
				this.header = value;
			}
		}

		/// <summary>Sets or returns the xls file.</summary>
		public ComplexTextExpression File
		{
			get { return this.file; }
			set 
			{ 
				this.file = value;
			}
		}

		internal override Expression[] getExpressions()
		{
			if (this.file == null) 
			{
				this.file = new ComplexTextExpression(data); 
			}
			if (ConnectionString == null) 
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
		/// {0} is the workbook path and {1} is "Yes" or "No" from Header, which tells the driver
		/// whether the first row holds column names.
		/// </summary>
		private const string TEMPLATE = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; Extended Properties=\"Excel 8.0;HDR={1}\"";

		/// <summary>Sets or returns the connection string to the data source.</summary>
		public override ComplexTextExpression ConnectionString
		{
			get
			{ 
                // Rebuilt from File and Header on every read, so a directly assigned text does not
                // survive. File must not be null at this point.
                updateConnectionString(); 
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
            if (this.connectionString != null)
            {
                this.connectionString.Text = string.Format(TEMPLATE, this.file.Text, (this.header)? "Yes":"No");
            }
        }
	}
}
