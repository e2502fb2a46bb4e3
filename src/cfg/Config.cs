using System;

namespace bririlin.common.cfg
{
	public static class Config
	{
		/// <summary>
		/// True in a Debug build, false in a Release build.
		/// </summary>
#if DEBUG
		public static readonly bool DEBUG = true;
#else
		public static readonly bool DEBUG = false;
#endif
	}
}
