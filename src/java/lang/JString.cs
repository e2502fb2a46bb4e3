/*
 * Turns one char into a string of length one.
 */
using System;

namespace java.lang
{
	public static class JString
	{
		public static string ValueOf(char c)
		{
			return c.ToString();
		}
	}
}
