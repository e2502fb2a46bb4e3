using System;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		/// <summary>
		/// Replaces every occurrence of from.
		/// </summary>
		public static string Replace(string text, string from, string to)
		{
			return text.Replace(from, to);
		}
		
		/// <summary>
		/// args is a comma-separated list: each {0}, {1}... in text becomes the item at that index.
		/// Null args leaves the text as it is.
		/// </summary>
		public static string Replace(string text, string args)
		{
			if (args == null) {
				return text;
			}
			string[] items = Split(args, ",");
			for (int i = 0; i < items.Length; i++) {
				text = Replace(text, "{" + i + "}", items[i]);
			}
			return text;
		}
		
		/// <summary>
		/// Splits at a literal separator, keeping empty items: "a,,3" gives 3 items.
		/// </summary>
		public static string[] Split(string str, string sep)
		{
			return str.Split(sep);
		}
	}
}
