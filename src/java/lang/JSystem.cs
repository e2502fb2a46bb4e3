using System;

namespace java.lang
{
	public static class JSystem
	{
		/// <summary>
		/// The wall clock in milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
