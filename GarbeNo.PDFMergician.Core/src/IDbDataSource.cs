using System.Data.OleDb;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Core
{
    /// <summary>
    /// Selects how the Table property is read. Table is value 0, so it is the default for an unset
    /// field.
    /// </summary>
    public enum QueryMethod
    {
        /// <summary>
        /// The Table property then names a table or view, which GetTables can list when
        /// SupportsGetTables is true.
        /// </summary>
        Table,
        /// <summary>
        /// The Table property then holds the command text itself, such as a SELECT.
        /// </summary>
        SQL
    }

    /// <summary>
    /// Interface for PMF data source, usually an OleDb or Odbc data connection.
    /// How a data connection actually works is not described within this interface.
    /// </summary>
    public interface IDbDataSource
    {
		SQLExpression Command { get; }
		
        /// <summary>
        /// Get the query method used with this connection.
        /// </summary>
        /// <value>Either QueryMethod.Table or QueryMethod.SQL.</value>
        QueryMethod QueryMethod { get; set;}

        /// <summary>
        /// Gets/sets the name of the Table or View (or SQL command: SELECT etc.). Dependant on
        /// QueryMethod property.
        /// </summary>
        string Table { get; set;}

        /// <summary>
        /// Get lists of tables and views in database.
        /// </summary>
        /// <returns>A list of tables and view in the database.</returns>
        string[] GetTables();

        /// <summary>
        /// Does the data connection support obtaining a list of tables?
        /// </summary>
        bool SupportsGetTables { get; }

        /// <summary>Get field names in the data source.</summary>
        string[] FieldNames { get; }
        
        /// <summary>Get field types available from the specified data source. Corresponding by 
        /// index with the items in the FieldNames array.</summary>
        string[] FieldTypes { get; }
    }
}
