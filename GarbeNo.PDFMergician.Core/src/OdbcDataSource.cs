using System;
using System.Data;
using System.Data.Odbc;

using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Provides a data source through an ODBC connection.
	/// </summary>
	public class OdbcDataSource : DataSource, IDbDataSource
	{
		private string lastConnectionString;
		private string lastCommandText;
		private OdbcConnection connection;
		private System.Data.Odbc.OdbcDataReader reader;
		private string[] fieldNames;
		private string[] fieldTypes;
		private ComplexTextExpression connectionString;
		protected SQLExpression commandText;

		public OdbcDataSource() 
		{
		}

		/// <summary>Returns the field names of the result set.</summary>
		public string[] FieldNames
		{
			get
			{
				this.getFields();
				return this.fieldNames;
			}
		}

		/// <summary>Returns the fields of the result set.</summary>
		public string[] FieldTypes
		{
			get
			{
				this.getFields();
				return this.fieldTypes;
			}
		}

		/// <summary>Returns false.</summary>
		public bool SupportsGetTables
		{
			get { return false; }
		}

		/// <summary>Does nothing.</summary>
		public string[] GetTables() { return null; }

		private void getFields()
		{
			// The field list is cached and refreshed only when the connection or command text has
			// changed since the last load.
			if (this.fieldNames == null || this.fieldTypes == null || 
				this.lastConnectionString != this.ConnectionString.Text || this.lastCommandText != this.commandText.Text)
			{
				try
				{
					// Uses the first preview value of each expression, so field names come from
					// one sample evaluation rather than live data.
					string connectionString = PreviewCollection.Create(this.ConnectionString)[0] as string;
					string commandText = PreviewCollection.Create(this.commandText)[0] as string;

					this.reset(connectionString, commandText, CommandType.Text);
					this.lastConnectionString = this.ConnectionString.Text;
					this.lastCommandText = this.commandText.Text;
				}
				finally
				{
					// End always closes the connection opened by reset. The cached names and types
					// remain after it closes.
					this.End();
				}
			}
		}

		private OdbcDataReader reset(string evaluatedConnectionString, string commandText, CommandType commandType)
		{
			// Closes any previous connection before it is replaced.
			this.End();
			this.connection = new OdbcConnection(evaluatedConnectionString);
			this.connection.Open();
			OdbcCommand command = new OdbcCommand();
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
			command.Connection = this.connection;
			this.reader = command.ExecuteReader();

			// Names and types are filled from the live reader, so every Reset also refreshes the
			// field cache.
			this.fieldNames = new string[this.reader.FieldCount];
			this.fieldTypes = new string[this.reader.FieldCount];

			for (int i = 0 ; i < this.fieldNames.Length ; i++)
			{
				this.fieldNames[i] = this.reader.GetName(i);
				this.fieldTypes[i] = this.reader.GetDataTypeName(i);
			}

			return this.reader;
		}

		/// <summary>Resets and re-opens the intermediate results.</summary>
		public override void Reset()
		{
			string connectionString = this.ConnectionString.Evaluate() as string;
			string commandTextStr = "";

            commandTextStr = this.commandText.Evaluate() as string;
			// Must run before Next or GetValue, which use the reader this assigns.
			this.reader = this.reset(connectionString, commandTextStr, CommandType.Text);
		}

		/// <summary>Proceeds to the next value of the query.</summary>
		public override bool Next()
		{
			return this.reader.Read();
		}

		/// <summary>Closes all intermediate objects.</summary>
		public override void End()
		{
			if (this.connection != null)
			{
				this.connection.Close();
			}

			this.connection = null;
			this.reader = null;
		}

		/// <summary>Executes the sql statement on the result.</summary>
		public override int Execute(string sql)
		{
			string evaluatedConnectionString = this.ConnectionString.Evaluate() as string;

			int result = 0;

			// Uses a separate short-lived connection, so it works outside Reset/End and does not
			// disturb an open reader.
			OdbcConnection connection = new OdbcConnection(evaluatedConnectionString);
			connection.Open();
			try
			{
				OdbcCommand command = new OdbcCommand();
				command.CommandText = sql;
				command.CommandType = CommandType.Text;
				command.Connection = connection;
				result = command.ExecuteNonQuery();
			}
			finally
			{
				connection.Close();
			}

			return result;
		}

		/// <summary>Returns a value from the result set.</summary>
		public override object GetValue(string identifier)
		{
			if (this.fieldNames == null)
			{
				this.getFields();
			}

			// The name lookup is case-sensitive. An unknown field yields null rather than an
			// exception.
			int index = Array.IndexOf(this.fieldNames, identifier);

			if (index > -1)
			{
				// Reads the reader's current row, so this is valid only between Reset and End
				// after Next has returned true.
				return this.reader[index];
			}
			else
			{
				return null;
			}
		}

		internal override Expression[] getExpressions()
		{
			if (this.commandText == null) 
			{ 
				this.commandText = new SQLExpression(data);
			}
			if (this.connectionString == null) 
			{
				this.connectionString = new ComplexTextExpression(data);
			}

			Expression[] returnValue = new Expression[2];
			returnValue[0] = this.commandText;
			returnValue[1] = this.connectionString;

			return returnValue;
		}

		internal override string[] getQueries(string query)
		{
			string[] fields;
			// Without an owning Data node no fields are offered. Connection or query errors also
			// yield an empty list so that listing names never throws.
			if (this.data != null)
			{
				try
				{
					fields = this.FieldNames;
				}
				catch
				{
					fields = new string[0];
				}
			}
			else
			{
				return new string[0];
			}

			return fields;
		}
		#region IDbDataSource Members
		/// <summary>Returns or sets the QueryMethod.</summary>
		public QueryMethod QueryMethod
		{
			// the only method available
			get { return QueryMethod.SQL; }
			// The setter is intentionally empty, because SQL is the only supported method.
			set{} // do nothing because of readonly 
		}

		/// <summary>Sets or returns the connection string to the database.</summary>
		public ComplexTextExpression ConnectionString
		{
			get { return this.connectionString; }
			set 
			{ 
				this.connectionString = value;
				this.setDirty();
			}
		}

		/// <summary>Returns or sets the table used in the query. Not supported.</summary>
		public string Table
		{
			// not supported
			get { return null; }
			set{ } // do nothing because not available
		}

		/// <summary>Returns or sets the sql command used by the query.</summary>
		public SQLExpression Command
		{
			get { return this.commandText; }
			set 
			{ 
				this.commandText = value; 
				this.setDirty();
			}
		}
		#endregion
	}
}
