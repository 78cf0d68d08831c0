namespace GarbeNo.Common.Util
{
	public static class StringUtil
	{
		/// <summary>True for null, empty or whitespace-only text.</summary>
		public static bool IsEmpty(string s)
		{
			return s == null || s.Trim().Length == 0;
		}
	}
}
