namespace UnityEngineExtensions
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// Joins the strings, each after the prefix, with the separator between them.
		/// </summary>
		public static string ConcatenateArrayOfStrings(this string[] strings, string prefix, string separator)
		{
			string result = string.Empty;
			for (int i = 0; i < strings.Length; i++) {
				result += (i > 0 ? separator : string.Empty) + prefix + strings[i];
			}
			return result;
		}
	}
}
