/*
 * Holds one inline icon's settings: a key that is fixed when the icon is made, plus a sprite
 * animation, frame, wait, position and margin that can all be set again. Each pictograph starts
 * with its own identity Transform.
 */
using System;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	/// <summary>
	/// An inline icon, made by TextLayout.AddPictograph and drawn for &lt;pic=key&gt;.
	/// </summary>
	public class Pictograph
	{
		public string Key {
			get; private set;
		}
		public Seb Seb {
			get; set;
		}
		public int Frame {
			get; set;
		}
		public int Wait {
			get; set;
		}
		public int X {
			get; set;
		}
		public int Y {
			get; set;
		}
		public int Margin {
			get; set;
		}
		public Matrix Transform {
			get; set;
		}
		
		public Pictograph(string key, Seb seb, int frame, int wait, int x, int y, int margin)
		{
			Key = key;
			Seb = seb;
			Frame = frame;
			Wait = wait;
			X = x;
			Y = y;
			Margin = margin;
			Transform = new Matrix();
		}
	}
}
