using System;

namespace java.lang
{
	public static class JInteger
	{
		/// <summary>
		/// Java's Integer.parseInt: an optional sign and at least one digit of the radix, nothing
		/// else. Anything that is not such a number, or does not fit an int, throws.
		/// </summary>
		public static int ParseInt(string s, int radix = 10)
		{
			if (s == null || s.Length == 0) {
				throw new FormatException("not a number: \"" + s + "\"");
			}
			bool negative = s[0] == '-';
			int begin = (negative || s[0] == '+') ? 1 : 0;
			if (begin == s.Length) {
				throw new FormatException("not a number: \"" + s + "\"");
			}
			long value = 0;
			for (int i = begin; i < s.Length; i++) {
				char c = char.ToLowerInvariant(s[i]);
				int digit = char.IsAsciiDigit(c) ? c - '0' : char.IsAsciiLetterLower(c) ? c - 'a' + 10 : -1;
				if (digit < 0 || digit >= radix) {
					throw new FormatException("not a number in radix " + radix + ": \"" + s + "\"");
				}
				value = value * radix + digit;
				if (value > (long)int.MaxValue + 1) {
					throw new FormatException("out of range: \"" + s + "\"");
				}
			}
			value = negative ? -value : value;
			if (value > int.MaxValue) {
				throw new FormatException("out of range: \"" + s + "\"");
			}
			return (int)value;
		}
	}
}
