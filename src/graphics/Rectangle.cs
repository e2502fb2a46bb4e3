/*
 * Holds an integer rectangle as its four edges, stored as given.
 */
using System;

namespace bririlin.unity.graphics
{
	public class Rectangle
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		
		public Rectangle(int l, int t, int r, int b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}
	}
}
