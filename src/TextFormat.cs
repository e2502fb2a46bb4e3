using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A per-text format: a font size (-1 keeps the caller's), an offset added to the position,
	/// and an anchor (0 keeps the caller's).
	/// </summary>
	public class TextFormat
	{
		private int font_;
		private float x_;
		private float y_;
		private int anchor_;
		
		public TextFormat(int font = -1, float x = 0f, float y = 0f, int anchor = 0)
		{
			font_ = font;
			x_ = x;
			y_ = y;
			anchor_ = anchor;
		}
		
		public int GetFont()
		{
			return font_;
		}
		
		public float GetX(float x)
		{
			return x + x_;
		}
		
		public float GetY(float y)
		{
			return y + y_;
		}
		
		public int GetAnchor(int anchor)
		{
			return (anchor_ == 0) ? anchor : anchor_;
		}
	}
}
