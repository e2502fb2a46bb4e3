using System;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// A picture that sprites are cut from, or that an offscreen Graphics draws into. Draw lines
	/// name it by its name.
	/// </summary>
	public class Image
	{
		/// <summary>
		/// Pixels per unit.
		/// </summary>
		public int useDensity_ = 1;
		
		private string name_;
		private int width_;
		private int height_;
		
		public Image(string name, int width, int height)
		{
			name_ = name;
			width_ = width;
			height_ = height;
		}
		
		public string GetName()
		{
			return name_;
		}
		
		public int GetWidth()
		{
			return width_;
		}
		
		public int GetHeight()
		{
			return height_;
		}
		
		/// <summary>
		/// A balloon queued outside the GUI pass. It holds a copy, so the drawing may change the
		/// copy's scale and clip.
		/// </summary>
		public class BalloonRenderTask
		{
			public Balloon Balloon {
				get; private set;
			}
			public float X {
				get; private set;
			}
			public float Y {
				get; private set;
			}
			public Image Target {
				get; private set;
			}
			
			public BalloonRenderTask(Balloon balloon, float x, float y, Image target)
			{
				Balloon = new Balloon(balloon);
				X = x;
				Y = y;
				Target = target;
			}
		}
	}
}
