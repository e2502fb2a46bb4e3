using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// The engine's renderer is not here. Graphics does the framework's own work for real: the
	/// colour, font, matrix, clip and render-mode stacks, local coordination and the render queue.
	/// Where the engine would put pixels on the screen, each draw is written as one text line to
	/// the TextWriter given when the Graphics is made, with its coordinates after the matrix, its
	/// colour and its font size. A draw wholly outside the current clip writes nothing.
	/// </summary>
	public class Graphics
	{
		private const int LINE_SPACE = 2;
		
		private static Stack<bool> autoTextLayout_ = new Stack<bool>();
		
		/// <summary>
		/// Where balloons drawn outside the GUI pass are queued, or null.
		/// </summary>
		public RenderQueue render_;
		/// <summary>
		/// The image drawn into, or null.
		/// </summary>
		public Image offscreen_;
		public bool fontScaleOffsetEnable_ = true;
		
		private TextWriter writer_;
		private bool gui_;
		private int color_ = GetColorOfRGB(0, 0, 0);
		private Font font_ = new Font();
		private Stack<Font> fonts_ = new Stack<Font>();
		private Matrix matrix_ = new Matrix();
		private Stack<Matrix> matrices_ = new Stack<Matrix>();
		/// <summary>
		/// Screen left, top, right and bottom, or null when nothing clips.
		/// </summary>
		private RectangleF clip_ = null;
		private Stack<RectangleF> clips_ = new Stack<RectangleF>();
		/// <summary>
		/// Operator, source ratio and destination ratio.
		/// </summary>
		private int[] renderMode_ = { 0, 255, 255 };
		private Stack<int[]> renderModes_ = new Stack<int[]>();
		
		public Graphics(TextWriter writer, bool gui)
		{
			writer_ = writer;
			gui_ = gui;
		}
		
		/// <summary>
		/// Whether this Graphics draws in the GUI pass.
		/// </summary>
		public bool IsGUI()
		{
			return gui_;
		}
		
		public void SetColor(int argb)
		{
			color_ = argb;
		}
		
		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}
		
		/// <summary>
		/// An opaque colour: alpha 0xff.
		/// </summary>
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;
		}
		
		/// <summary>
		/// Copies the current font into buf and returns buf.
		/// </summary>
		public Font GetFont(Font buf)
		{
			buf.Set(font_);
			return buf;
		}
		
		public void PushFont(Font font)
		{
			fonts_.Push(font_);
			font_ = new Font(font);
		}
		
		public void PushFont(int size)
		{
			PushFont(font_);
			font_.SetSize(size);
		}
		
		public void PopFont()
		{
			font_ = fonts_.Pop();
		}
		
		/// <summary>
		/// m applies first, then the matrix before. m is copied, so a scratch matrix may be reused.
		/// </summary>
		public void PushMatrix(Matrix m)
		{
			matrices_.Push(matrix_);
			matrix_ = new Matrix(matrix_);
			matrix_.Concat(m);
		}
		
		public void PopMatrix()
		{
			matrix_ = matrices_.Pop();
		}
		
		/// <summary>
		/// True when the matrix is not the identity.
		/// </summary>
		public bool CheckLocalMatrix()
		{
			return !matrix_.IsIdentity();
		}
		
		/// <summary>
		/// Makes the point x, y the origin of what follows, and sets x and y to 0.
		/// </summary>
		public void BeginLocalCoordination(ref float x, ref float y)
		{
			PushMatrix(Matrix.TranslateTemporary(x, y));
			x = y = 0f;
		}
		
		public void EndLocalCoordination()
		{
			PopMatrix();
		}
		
		public RectangleF GetTransRectGUI(float x, float y, float w, float h)
		{
			return GetTransRectGUI(x, y, w, h, new RectangleF());
		}
		
		/// <summary>
		/// The rectangle through the matrix, as screen left, top, right and bottom.
		/// </summary>
		public RectangleF GetTransRectGUI(float x, float y, float w, float h, RectangleF buf)
		{
			float x2 = x + w;
			float y2 = y + h;
			matrix_.MapPoints(ref x, ref y);
			matrix_.MapPoints(ref x2, ref y2);
			buf.Set(Math.Min(x, x2), Math.Min(y, y2), Math.Max(x, x2), Math.Max(y, y2));
			return buf;
		}
		
		/// <summary>
		/// The app's scale ratio, in percent.
		/// </summary>
		public int GetScale()
		{
			return IApplication.GetCurrentApp().GetScaleRatio();
		}
		
		/// <summary>
		/// Pushes the rectangle, through the matrix, as the clip. With intersect, it is cut down
		/// to the clip before it.
		/// </summary>
		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
			RectangleF rect = GetTransRectGUI(x, y, w, h);
			if (intersect && clip_ != null) {
				rect.Set(Math.Max(rect.left, clip_.left), Math.Max(rect.top, clip_.top),
					Math.Min(rect.right, clip_.right), Math.Min(rect.bottom, clip_.bottom));
			}
			clips_.Push(clip_);
			clip_ = rect;
		}
		
		public void PopClip()
		{
			clip_ = clips_.Pop();
		}
		
		public bool IsClipEnable()
		{
			return clip_ != null;
		}
		
		/// <summary>
		/// The clip as x, y, width, height, or null.
		/// </summary>
		public int[] GetClip()
		{
			if (clip_ == null) {
				return null;
			}
			return new int[] { (int)clip_.left, (int)clip_.top, (int)clip_.Width(), (int)clip_.Height() };
		}
		
		/// <summary>
		/// The offscreen image's area as x, y, width, height, or null.
		/// </summary>
		public float[] GetImageClip()
		{
			if (offscreen_ == null) {
				return null;
			}
			return new float[] { 0f, 0f, offscreen_.GetWidth(), offscreen_.GetHeight() };
		}
		
		public void PushRenderMode(int op, int srcRatio, int dstRatio)
		{
			renderModes_.Push(renderMode_);
			renderMode_ = new int[] { op, srcRatio, dstRatio };
		}
		
		public void PopRenderMode()
		{
			renderMode_ = renderModes_.Pop();
		}
		
		public int GetRenderModeOperator()
		{
			return renderMode_[0];
		}
		
		public int GetRenderModeSrcRatio()
		{
			return renderMode_[1];
		}
		
		public void DrawString(string text, float x, float y)
		{
			Write("DrawString", x, y, font_.GlyphWidth(text), font_.GetHeight(), "\"" + text + "\"");
		}
		
		/// <summary>
		/// Text with colour tags: drawn through TextLayout in the current colour while auto text
		/// layout is on, else as DrawString.
		/// </summary>
		public void DrawString2(string text, float x, float y)
		{
			if (autoTextLayout_.Count == 0 || autoTextLayout_.Peek()) {
				TextLayout.Draw(this, text, x, y, color_);
			} else {
				DrawString(text, x, y);
			}
		}
		
		public void DrawStringBold(string text, float x, float y, int borderColor)
		{
			Write("DrawStringBold", x, y, font_.GlyphWidth(text), font_.GetHeight(),
				"border=" + borderColor.ToString("x8") + " \"" + text + "\"");
		}
		
		public void DrawRect2(float x, float y, float w, float h)
		{
			Write("DrawRect", x, y, w, h, "");
		}
		
		public void DrawImage(Image img, float x, float y, int sx, int sy, int w, int h)
		{
			Write("DrawImage", x, y, w, h, img.GetName() + " from " + sx + "," + sy + " " + w + "x" + h);
		}
		
		public void DrawScaledImage(Image img, float dx, float dy, int dw, int dh, int sx, int sy, int sw, int sh)
		{
			Write("DrawScaledImage", dx, dy, dw, dh, img.GetName() + " from " + sx + "," + sy + " " + sw + "x" + sh);
		}
		
		/// <summary>
		/// The default line space.
		/// </summary>
		public static int GetLineSpace()
		{
			return LINE_SPACE;
		}
		
		public static void PushAutoTextLayout(bool enable)
		{
			autoTextLayout_.Push(enable);
		}
		
		public static void PopAutoTextLayout()
		{
			autoTextLayout_.Pop();
		}
		
		/// <summary>
		/// Writes one draw as a line: what, where and how large on the screen, colour, font size,
		/// render mode and the rest. Nothing is written when the draw lies wholly outside the clip.
		/// </summary>
		private void Write(string what, float x, float y, float w, float h, string rest)
		{
			RectangleF rect = GetTransRectGUI(x, y, w, h);
			if (clip_ != null && (Math.Min(rect.right, clip_.right) <= Math.Max(rect.left, clip_.left)
				|| Math.Min(rect.bottom, clip_.bottom) <= Math.Max(rect.top, clip_.top))) {
				return;
			}
			writer_.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"{0} {1:0.##},{2:0.##} {3:0.##}x{4:0.##} color={5:x8} size={6} mode={7},{8},{9} {10}",
				what, rect.left, rect.top, rect.Width(), rect.Height(), color_, font_.GetHeight(),
				renderMode_[0], renderMode_[1], renderMode_[2], rest).TrimEnd());
		}
	}
}
