using System;
using System.Collections.Generic;
using System.Globalization;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// The engine's font engine is not here: these metrics stand in for its glyphs. A char up to
	/// U+00FF is half the height wide, a non-spacing mark 0, any other char the full height.
	/// </summary>
	public class Font
	{
		public const int DEFAULT_SIZE = 12;
		
		/// <summary>
		/// Percent that a size set with scaling goes through.
		/// </summary>
		public static int requestFontScale_ = 100;
		/// <summary>
		/// Percent that localize scaling applies to the size outside Japanese.
		/// </summary>
		public static int localizeScale_ = 100;
		/// <summary>
		/// Set by TextLayout while it lays out, when the chars are measured as they stand.
		/// </summary>
		public static bool LT_DISABLE_TEXTLAYOUT = false;
		
		private static Stack<bool> localizeSettings_ = new Stack<bool>();
		private static int localizeLock_ = 0;
		
		private int size_;
		private int height_;
		private int style_;
		
		public Font()
		{
			SetSize(DEFAULT_SIZE);
		}
		
		public Font(Font from)
		{
			Set(from);
		}
		
		internal void Set(Font from)
		{
			size_ = from.size_;
			height_ = from.height_;
			style_ = from.style_;
		}
		
		public int GetSize()
		{
			return size_;
		}
		
		public void SetSize(int size)
		{
			SetSize(size, true);
		}
		
		/// <summary>
		/// A scaled size goes through requestFontScale_. Otherwise size is the pixel height.
		/// </summary>
		public void SetSize(int size, bool scaled)
		{
			if (scaled) {
				size_ = size;
				height_ = size * requestFontScale_ / 100;
			} else {
				size_ = size * 100 / requestFontScale_;
				height_ = size;
			}
		}
		
		public int GetHeight()
		{
			return height_;
		}
		
		/// <summary>
		/// A full-width cell, as wide as the height.
		/// </summary>
		public int GetWidth()
		{
			return height_;
		}
		
		public int GetStyle()
		{
			return style_;
		}
		
		public void SetStyle(int style)
		{
			style_ = style;
		}
		
		/// <summary>
		/// Outside TextLayout's own layout, the text is measured after Language.LT through
		/// TextLayout, so tags take no room.
		/// </summary>
		public float StringWidthF(string text)
		{
			if (LT_DISABLE_TEXTLAYOUT) {
				return GlyphWidth(text);
			}
			return TextLayout.StringWidthF(this, Language.LT(text));
		}
		
		public int StringWidth(string text)
		{
			if (LT_DISABLE_TEXTLAYOUT) {
				return (int)GlyphWidth(text);
			}
			return TextLayout.StringWidth(this, Language.LT(text));
		}
		
		/// <summary>
		/// The width of the chars as they stand, tags included.
		/// </summary>
		internal float GlyphWidth(string text)
		{
			float width = 0f;
			foreach (char c in text) {
				if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) {
					width += (c <= '\u00ff') ? height_ / 2f : height_;
				}
			}
			return width;
		}
		
		public void Draw(Graphics g, string text, float x, float y)
		{
			g.PushFont(this);
			g.DrawString(text, x, y);
			g.PopFont();
		}
		
		/// <summary>
		/// These metrics hold no glyphs, so there is nothing to release.
		/// </summary>
		public void Dispose()
		{
		}
		
		/// <summary>
		/// Scales the height by scaleRatio percent. 100 leaves it alone.
		/// </summary>
		public void AdjustFontSize(float scaleRatio)
		{
			height_ = (int)(height_ * scaleRatio / 100f);
		}
		
		/// <summary>
		/// Needed only when the localize scale isn't 100, the language isn't Japanese, the pushed
		/// setting is on and nothing holds the lock.
		/// </summary>
		public bool IsNeedLocalizeScale()
		{
			return localizeScale_ != 100 && !Language.Japanese()
				&& (localizeSettings_.Count == 0 || localizeSettings_.Peek()) && localizeLock_ == 0;
		}
		
		/// <summary>
		/// The size after localize scaling.
		/// </summary>
		public int GetLocalizeScale()
		{
			return size_ * localizeScale_ / 100;
		}
		
		public static void PushLocalizeSetting(bool enable)
		{
			localizeSettings_.Push(enable);
		}
		
		public static void PopLocalizeSetting()
		{
			localizeSettings_.Pop();
		}
		
		public static void LockLocalizeSetting()
		{
			localizeLock_++;
		}
		
		public static void UnlockLocalizeSetting()
		{
			localizeLock_--;
		}
	}
}
