// Stand-in for the native plugin's device query: this machine is no weak draw device.
using System;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		public static bool IsWeakDrawDevice()
		{
			return false;
		}
	}
}
