/*
 * Holds a float rectangle as its four edges. Width and Height subtract edges, so they come out
 * negative when right or bottom lies before left or top.
 */
using System;

namespace bririlin.unity.graphics
{
	public class RectangleF
	{
		public float left;
		public float top;
		public float right;
		public float bottom;
		
		public void Set(float l, float t, float r, float b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}
		
		public void Set(RectangleF from)
		{
			Set(from.left, from.top, from.right, from.bottom);
		}
		
		public float Width()
		{
			return right - left;
		}
		
		public float Height()
		{
			return bottom - top;
		}
	}
}
