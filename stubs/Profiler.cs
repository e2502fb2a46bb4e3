// Stand-in for the game engine's profiler: samples are only named, not measured.
using System;

namespace bririlin.unity.util
{
	public static class Profiler
	{
		public static void BeginSample(string name)
		{
		}
		
		public static void EndSample()
		{
		}
	}
}
