using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// A sprite animation. Each frame is a list of sprites, each an int[12]: [1] image index
	/// (negative: none), [2] [3] source x, y, [4] [5] width, height, [6] [7] offset x, y, [10] blend
	/// type, [11] blend extra.
	/// </summary>
	public class Seb
	{
		/// <summary>
		/// Its img holds the images the sprites index.
		/// </summary>
		public ResourceManager Resource {
			get; private set;
		}
		
		private int[][][] frames_;
		
		public Seb(ResourceManager resource, int[][][] frames)
		{
			Resource = resource;
			frames_ = frames;
		}
		
		public int GetMaxFrame()
		{
			return frames_.Length;
		}
		
		public int[][] GetSprites(int frame)
		{
			return frames_[frame];
		}
		
		public int[] GetSprite(int frame, int index)
		{
			return frames_[frame][index];
		}
		
		/// <summary>
		/// x, y, width, height around the frame's sprites.
		/// </summary>
		public short[] GetBoundingRect(int frame)
		{
			int[] bound = GetBoundingRect(frames_[frame]);
			return new short[] { (short)bound[0], (short)bound[1], (short)bound[2], (short)bound[3] };
		}
		
		/// <summary>
		/// x, y, width, height around the sprites of every frame.
		/// </summary>
		public int[] GetBoundingRect()
		{
			return GetBoundingRect(frames_.SelectMany(sprites => sprites));
		}
		
		private static int[] GetBoundingRect(IEnumerable<int[]> sprites)
		{
			if (!sprites.Any()) {
				return new int[4];
			}
			int left = sprites.Min(s => s[6]);
			int top = sprites.Min(s => s[7]);
			int right = sprites.Max(s => s[6] + s[4]);
			int bottom = sprites.Max(s => s[7] + s[5]);
			return new int[] { left, top, right - left, bottom - top };
		}
		
		/// <summary>
		/// Draws each sprite of the frame at its offset from x, y. A negative image index draws
		/// nothing.
		/// </summary>
		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame)
		{
			foreach (int[] sprite in frames_[frame]) {
				if (sprite[1] >= 0) {
					g.DrawImage(img[sprite[1]], x + sprite[6], y + sprite[7],
						sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
	}
}
