namespace GarbeNo.PDFMergician.Core
{
	/// <summary>
	/// Allows for node to offer a list of custom queries
	/// </summary>
	public interface IQueryNode
	{
		/// <summary>
		/// Returns the custom queries this node offers for the given query string.
		/// </summary>
		string[] GetQueries(string query);
	}
}
