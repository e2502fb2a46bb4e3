using System;

namespace bririlin.unity.math
{
	public static class BririlinMath
	{
		/// <summary>
		/// True when the two rectangles overlap. Touching edges count as overlapping.
		/// </summary>
		public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			return x1 <= x2 + w2 && x2 <= x1 + w1 && y1 <= y2 + h2 && y2 <= y1 + h1;
		}
	}
}
