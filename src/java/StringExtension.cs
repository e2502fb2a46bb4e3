using System;

namespace java
{
	/// <summary>
	/// java.lang.String's methods that TextLayout calls on C# strings.
	/// </summary>
	public static class StringExtension
	{
		public static char CharAt(this string str, int index)
		{
			return str[index];
		}
		
		/// <summary>
		/// Java's substring: the second argument is the end index, not the length.
		/// </summary>
		public static string SubstringJ(this string str, int begin, int end)
		{
			return str.Substring(begin, end - begin);
		}
		
		/// <summary>
		/// False when the offset is out of range, as in Java.
		/// </summary>
		public static bool StartsWith(this string str, string prefix, int offset)
		{
			if (offset < 0 || offset > str.Length - prefix.Length) {
				return false;
			}
			return string.CompareOrdinal(str, offset, prefix, 0, prefix.Length) == 0;
		}
	}
}
