/*
 * Draws a speech balloon around one line of text, either directly when the Graphics is a GUI
 * target or, for other targets with a renderer, by queuing an Image.BalloonRenderTask built from
 * this balloon. The frame is assembled from Seb frames 0 to 8 as corners, tiled edges and a tiled
 * centre, plus frame 9 as an optional tail, and is sized from the text width plus the spaces set
 * by SetSpace. Before drawing, Draw builds a clip rectangle from the balloon bounds, an optional
 * SetClip rectangle and the AddMask rectangles, and skips the balloon when a mask overlaps it in a
 * shape it cannot trim. Init, SetSpace, SetTail and SetShadow set the state that Draw reads, and
 * Frame counts Draw calls.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.graphics;
using bririlin.unity.math;
using bririlin.unity.native;
using bririlin.unity.util;
using UnityEngine;


namespace bririlin.unity.ui
{
	public class Balloon
	{
		/// <summary>
		/// Colors and the COLOR_ constants hold the same int values; the constructor, Init and
		/// SetShadow take the constants as their defaults.
		/// </summary>
		public enum Colors
		{
			Blue = -15972869,
			Red = -51144,
			
			Black = -14803426,
			Shadow = -5460820
		}
		
		public const int COLOR_BLUE = -15972869;
		public const int COLOR_RED = -51144;
		public const int COLOR_BLACK = -14803426;
		public const int COLOR_SHADOW = -5460820;
		
		/// <summary>
		/// Callbacks installed by SetSpace; after the text is drawn, Draw calls at most one of them
		/// with the text y and the rectangles reserved for the left and right space, and
		/// BalloonRender2 also receives Frame.
		/// </summary>
		public delegate void BalloonRender(Graphics g, float y, RectangleF left, RectangleF right);
		public delegate void BalloonRender2(Graphics g, float y, RectangleF left, RectangleF right, int frame);
		
		public string Text {
			get {
				return text_;
			}
			set {
				// Every assigned value passes through Language.LT, and Draw applies it to Text
				// again on each call.
				text_ = Language.LT(value);
			}
		}
		
		public int TextColor {
			get; set;
		}
		public float Scale {
			get; set;
		}
		public Seb Seb {
			get; set;
		}
		public int FontSize {
			get; set;
		}
		public int WidthMax {
			get; set;
		}
		public int Frame {
			get; set;
		}
		/// <summary>
		/// Second scale factor that is multiplied with Scale for the drawing matrix and for the
		/// font-shrink limit; Init(string) resets it to 1.
		/// </summary>
		internal float scale2_;
		
		private string text_;
		private bool isTail_;
		private int leftSpace_;
		private int rightSpace_;
		private int topSpace_;
		private int bottomSpace_;
		private bool isClip_;
		private int shadowColor_;
		private bool isShadow_;
		private Seb leftSpaceSeb_;
		private int leftSpaceSebFrame_;
		private Seb rightSpaceSeb_;
		private int rightSpaceSebFrame_;
		private BalloonRender render_;
		private BalloonRender2 render2_;
		private Font fontBuf_;
		/// <summary>
		/// Rectangles stored as left, top, right, bottom by AddMask; Draw maps each through its
		/// matrix and tests it against the balloon bounds.
		/// </summary>
		private List<Rectangle> maskList_ = new List<Rectangle>();
		private RectangleF clip_ = new RectangleF();
		private RectangleF leftSpaceRect_ = new RectangleF();
		private RectangleF rightSpaceRect_ = new RectangleF();
		
		/// <summary>
		/// Margin in local units added on every side of the balloon bounds to form the guard
		/// rectangle passed to ClipRect.
		/// </summary>
		private const float CLIP_GUARD = 200f;
		
		public Balloon(Balloon balloon)
		{
			Init(balloon);
		}
		
		public Balloon(string text = "", int color = COLOR_BLUE)
		{
			Init(text, color);
		}
		
		/// <summary>
		/// Resets most settings but leaves WidthMax, clip_ and the space-Seb frame numbers as they
		/// were; it needs the current app's resource to hold at least four seb entries.
		/// </summary>
		public void Init(string text, int color = COLOR_BLUE)
		{
			ResourceManager res = IApplication.GetCurrentApp().GetResource();
			Text = text;
			TextColor = color;
			shadowColor_ = COLOR_SHADOW;
			isShadow_ = true;
			Scale = 1f;
			scale2_ = 1f;
			isTail_ = true;
			leftSpaceSeb_ = null;
			rightSpaceSeb_ = null;
			leftSpace_ = 0;
			rightSpace_ = 0;
			topSpace_ = 0;
			bottomSpace_ = 0;
			render_ = null;
			render2_ = null;
			isClip_ = false;
			Seb = res.seb[3];
			FontSize = 9;
			Frame = 0;
			maskList_.Clear();
		}
		
		/// <summary>
		/// Copies every setting, including the clip rectangle and masks; the mask list stays this
		/// balloon's own list, with the source's entries appended after clearing.
		/// </summary>
		public void Init(Balloon from)
		{
			Text = from.Text;
			TextColor = from.TextColor;
			shadowColor_ = from.shadowColor_;
			isShadow_ = from.isShadow_;
			Scale = from.Scale;
			scale2_ = from.scale2_;
			isTail_ = from.isTail_;
			leftSpaceSeb_ = from.leftSpaceSeb_;
			leftSpaceSebFrame_ = from.leftSpaceSebFrame_;
			rightSpaceSeb_ = from.rightSpaceSeb_;
			rightSpaceSebFrame_ = from.rightSpaceSebFrame_;
			leftSpace_ = from.leftSpace_;
			rightSpace_ = from.rightSpace_;
			topSpace_ = from.topSpace_;
			bottomSpace_ = from.bottomSpace_;
			render_ = from.render_;
			render2_ = from.render2_;
			isClip_ = from.isClip_;
			Seb = from.Seb;
			FontSize = from.FontSize;
			WidthMax = from.WidthMax;
			Frame = from.Frame;
			clip_.Set(from.clip_);
			maskList_.Clear();
			maskList_.AddRange(from.maskList_);
		}
		
		internal void AddMask(int x, int y, int width, int height)
		{
			// Converts width and height to right and bottom, so x 10 with width 30 gives left 10
			// and right 40.
			maskList_.Add(new Rectangle(x, y, x + width, y + height));
		}
		
		internal void SetClip(int x, int y, int width, int height)
		{
			clip_.Set(x, y, x + width, y + height);
			isClip_ = true;
		}
		
		/// <summary>
		/// Each SetSpace overload clears the other callback kind, so only one of render_ and
		/// render2_ is ever set.
		/// </summary>
		public void SetSpace(int left, int right, int top = 0, int bottom = 0, BalloonRender render = null)
		{
			leftSpace_ = left;
			rightSpace_ = right;
			topSpace_ = top;
			bottomSpace_ = bottom;
			render_ = render;
			render2_ = null;
			leftSpaceSeb_ = null;
			rightSpaceSeb_ = null;
		}
		
		public void SetSpace(int left, int right, int top, int bottom, BalloonRender2 render)
		{
			leftSpace_ = left;
			rightSpace_ = right;
			topSpace_ = top;
			bottomSpace_ = bottom;
			render_ = null;
			render2_ = render;
			leftSpaceSeb_ = null;
			rightSpaceSeb_ = null;
		}
		
		public void SetSpace(Seb leftSeb, int leftFrame, Seb rightSeb, int rightFrame, int top = 0, int bottom = 0, BalloonRender render = null)
		{
			leftSpace_ = 0;
			rightSpace_ = 0;
			topSpace_ = top;
			bottomSpace_ = bottom;
			render_ = render;
			render2_ = null;
			leftSpaceSeb_ = leftSeb;
			leftSpaceSebFrame_ = leftFrame;
			rightSpaceSeb_ = rightSeb;
			rightSpaceSebFrame_ = rightFrame;
			if (leftSeb != null) {
				// The space width is element 2 of the frame's bounding rect plus 1; a null Seb
				// leaves that side at 0.
				leftSpace_ = leftSeb.GetBoundingRect(leftSpaceSebFrame_)[2] + 1;
			}
			if (rightSeb != null) {
				rightSpace_ = rightSeb.GetBoundingRect(rightSpaceSebFrame_)[2] + 1;
			}
		}
		
		public void SetSpace(Seb leftSeb, int leftFrame, Seb rightSeb, int rightFrame, int top, int bottom, BalloonRender2 render)
		{
			leftSpace_ = 0;
			rightSpace_ = 0;
			topSpace_ = top;
			bottomSpace_ = bottom;
			render_ = null;
			render2_ = render;
			leftSpaceSeb_ = leftSeb;
			leftSpaceSebFrame_ = leftFrame;
			rightSpaceSeb_ = rightSeb;
			rightSpaceSebFrame_ = rightFrame;
			if (leftSeb != null) {
				leftSpace_ = leftSeb.GetBoundingRect(leftSpaceSebFrame_)[2] + 1;
			}
			if (rightSeb != null) {
				rightSpace_ = rightSeb.GetBoundingRect(rightSpaceSebFrame_)[2] + 1;
			}
		}
		
		public void SetTail(bool show)
		{
			isTail_ = show;
		}
		
		public void SetShadow(bool show, int color = COLOR_SHADOW)
		{
			isShadow_ = show;
			shadowColor_ = color;
		}
		
		/// <summary>
		/// With the identity matrix, SetClip and AddMask coordinates are used as given.
		/// </summary>
		public void Draw(Graphics g, float x, float y)
		{
			Draw(g, x, y, Matrix4x4.identity);
		}
		
		/// <summary>
		/// Static scratch rectangle shared by all balloons; GetTransRectGUI and the clip and mask
		/// conversions in Draw overwrite it.
		/// </summary>
		private static RectangleF rectBuf_ = new RectangleF();
		public void Draw(Graphics g, float x, float y, Matrix4x4 matrix)
		{
			Text = Language.LT(Text);
			// On a non-GUI target the balloon is only queued on g.render_; when that renderer is
			// null, nothing is drawn.
			if (!g.IsGUI()) {
				if (g.render_ != null) {
					int OFF_W = 60;
					int OFF_H = 20;
					RectangleF trans = g.GetTransRectGUI(0, 0, OFF_W, OFF_H, rectBuf_);
					float scaleX = trans.Width() / OFF_W;
					float scaleY = trans.Height() / OFF_H;
					// The smaller axis scale of a transformed 60 by 20 box becomes the task's
					// scale factor; a 120 by 30 result gives 2 and 1.5, so pScale is 1.5.
					float pScale = (scaleX < scaleY) ? scaleX : scaleY;
					int srcDens = 1;
					if (g.offscreen_ != null) {
						srcDens = g.offscreen_.useDensity_;
					}
					// Positions are multiplied by the offscreen's useDensity_, or by 1 when there
					// is no offscreen.
					Image.BalloonRenderTask task = new Image.BalloonRenderTask(this, x * srcDens, y * srcDens, g.offscreen_);
					task.Balloon.Scale *= pScale;
					// The task's clip comes from the graphics clip when that is enabled, and
					// otherwise from the image clip when one exists.
					if (g.IsClipEnable()) {
						int [] clip = g.GetClip();
						if (clip != null) {
							task.Balloon.SetClip(clip[0], clip[1], clip[2], clip[3]);
						}
					} else {
						float [] fclip = g.GetImageClip();
						if (fclip != null) {
							task.Balloon.SetClip((int)fclip[0], (int)fclip[1], (int)fclip[2], (int)fclip[3]);
						}
					}
					g.render_.AddBalloonRenderTask(task);
					Frame++;
				}
				return;
			}
			float drawX = x;
			float drawY = y;
			// Matrix, local coordinates and font are pushed in this order and popped in reverse at
			// the end, whether or not the balloon is drawn.
			g.PushMatrix(Matrix.ScaleTemporary(Scale * scale2_, Scale * scale2_, 0f, 0f));
			g.BeginLocalCoordination(ref x, ref y);
			if (fontBuf_ == null) {
				fontBuf_ = new Font();
			}
			Font f = g.GetFont(fontBuf_);
			int fontSize = FontSize;
			// With WidthMax set, the size shrinks one step at a time, down to no less than 5,
			// until the text fits WidthMax times Scale times scale2_; a 9-size text 70 wide
			// against a limit of 50 shrinks until it fits or reaches 5.
			if (WidthMax > 0) {
				f.SetSize(fontSize, true);
				while (fontSize > 5 && f.StringWidth(Text) > WidthMax * (Scale * scale2_)) {
					fontSize--;
					f.SetSize(fontSize, true);
				}
			}
			g.PushFont(fontSize);
			Seb seb = Seb;
			
			f = g.GetFont(fontBuf_);
			int width = f.StringWidth(Text);
			// Rounds width minus 3 down to an even number using integer division: width 20 gives
			// 16, width 21 gives 18, and width 0 gives -2, which is clamped to 0.
			int textAdd = (width - 3) / 2 * 2;
			if (textAdd < 0) {
				textAdd = 0;
			}
			Image [] res = null;
			int lw = 0;
			int rw = 0;
			int th = 0;
			int bh = 0;
			// Frame sizes come from bounding-rect elements 2 and 3 of frames 0, 2 and 6; without a
			// Seb they stay 0 and only the text is drawn.
			if (seb != null) {
				res = seb.Resource.img;
				lw = seb.GetBoundingRect(0)[2];
				rw = seb.GetBoundingRect(2)[2];
				th = seb.GetBoundingRect(0)[3];
				bh = seb.GetBoundingRect(6)[3];
			}
			int balloonWidth = lw + leftSpace_ + textAdd + rightSpace_ + rw;
			int balloonHeight = th + topSpace_ + bottomSpace_ + bh;
			
			// Centres the balloon on x and puts its bottom 2 units above y; a width of 40 at x 100
			// gives rx 79, because 40 / 2 is integer division.
			float rx = x - balloonWidth / 2 - 1f;
			float ry = y - balloonHeight - 2f;
			
			// These bounds are used only for the overlap tests, and the tail adds 2 below the
			// bottom edge.
			float clipSx = rx;
			float clipSy = ry;
			float clipEx = rx + balloonWidth;
			float clipEy = ry + balloonHeight;
			if (isTail_) {
				clipEy += 2f;
			}
			
			clipSx /= Scale;
			clipSy /= Scale;
			clipEx /= Scale;
			clipEy /= Scale;
			
			// The guard rectangle starts 200 units larger than the balloon and is narrowed by the
			// clip and the masks; only this rectangle reaches ClipRect.
			float clip2Sx = clipSx - CLIP_GUARD;
			float clip2Sy = clipSy - CLIP_GUARD;
			float clip2Ex = clipEx + CLIP_GUARD;
			float clip2Ey = clipEy + CLIP_GUARD;
			
			// Maps the SetClip rectangle through the matrix into local units, then shrinks both
			// the guard and the balloon bounds to it.
			if (isClip_) {
				Vector3 s = matrix.MultiplyPoint(new Vector3(clip_.left, clip_.top));
				Vector3 e = matrix.MultiplyPoint(new Vector3(clip_.right, clip_.bottom));
				RectangleF clip = rectBuf_;
				clip.Set(
						 s.x / Scale / Scale - drawX / Scale / Scale / scale2_,
						 s.y / Scale / Scale - drawY / Scale / Scale / scale2_,
						 e.x / Scale / Scale - drawX / Scale / Scale / scale2_,
						 e.y / Scale / Scale - drawY / Scale / Scale / scale2_
						);
				if (clip.right < clip2Ex) {
					clip2Ex = clip.right;
				}
				if (clip.bottom < clip2Ey) {
					clip2Ey = clip.bottom;
				}
				if (clip2Sx < clip.left) {
					clip2Sx = clip.left;
				}
				if (clip2Sy < clip.top) {
					clip2Sy = clip.top;
				}
				// When the clip misses the balloon, an inverted range collapses to zero width or
				// height.
				if (clip2Ex < clip2Sx) {
					clip2Sx = clip2Ex;
				}
				if (clip2Ey < clip2Sy) {
					clip2Sy = clip2Ey;
				}
				if (clipSx < clip2Sx) {
					clipSx = clip2Sx;
				}
				if (clipSy < clip2Sy) {
					clipSy = clip2Sy;
				}
				if (clipEx > clip2Ex) {
					clipEx = clip2Ex;
				}
				if (clipEy > clip2Ey) {
					clipEy = clip2Ey;
				}
			}
			bool ClampFlag = false;
			foreach (Rectangle v in maskList_) {
				Vector3 s = matrix.MultiplyPoint(new Vector3(v.left, v.top));
				Vector3 e = matrix.MultiplyPoint(new Vector3(v.right, v.bottom));
				RectangleF mask = rectBuf_;
				mask.Set(
						 s.x / Scale / Scale - drawX / Scale / Scale / scale2_,
						 s.y / Scale / Scale - drawY / Scale / Scale / scale2_,
						 e.x / Scale / Scale - drawX / Scale / Scale / scale2_,
						 e.y / Scale / Scale - drawY / Scale / Scale / scale2_
						);
				// For an overlapping mask, each balloon edge is counted that lies within the
				// mask's span on its axis; exactly 3 means the mask covers one whole side strip.
				if (BririlinMath.CheckHitRect(clipSx, clipSy, clipEx - clipSx, clipEy - clipSy, mask.left, mask.top, mask.Width(), mask.Height())) {
					bool l1 = mask.left <= clipSx && clipSx <= mask.right;
					bool l2 = mask.left <= clipEx && clipEx <= mask.right;
					bool l3 = mask.top <= clipSy && clipSy <= mask.bottom;
					bool l4 = mask.top <= clipEy && clipEy <= mask.bottom;
					int hit = 0;
					if (l1) { hit++; }
					if (l2) { hit++; }
					if (l3) { hit++; }
					if (l4) { hit++; }
					// For example, if both x edges and the top edge lie inside the mask, but the
					// bottom edge does not, the top is moved down to mask.bottom.
					if (hit == 3) {
						if (!l4) {
							clip2Sy = clipSy = mask.bottom;
						}
						if (!l3) {
							clip2Ey = clipEy = mask.top;
						}
						if (!l1) {
							clip2Ex = clipEx = mask.left;
						}
						if (!l2) {
							clip2Sx = clipSx = mask.right;
						}
					} else {
						// Any other overlap shape skips all drawing for this call, though Frame
						// still advances and the pushes are still popped.
						ClampFlag = true;
					}
				} else {
					// For a separate mask, when it lies beyond exactly one edge, the guard is
					// pulled in to the mask's near edge so the guard stops at the mask.
					bool l1 = mask.right < clipSx;
					bool l2 = clipEx < mask.left;
					bool l3 = mask.bottom < clipSy;
					bool l4 = clipEy < mask.top;
					int out1 = 0;
					if (l1) { out1++; }
					if (l2) { out1++; }
					if (l3) { out1++; }
					if (l4) { out1++; }
					if (out1 == 1) {
						if (l1 && mask.right > clip2Sx) {
							clip2Sx = mask.right;
						}
						if (l2 && mask.left < clip2Ex) {
							clip2Ex = mask.left;
						}
						if (l3 && mask.bottom > clip2Sy) {
							clip2Sy = mask.bottom;
						}
						if (l4 && mask.top < clip2Ey) {
							clip2Ey = mask.top;
						}
					}
				}
			}
			if (!ClampFlag) {
				clip2Sx = clip2Sx * Scale + drawX;
				clip2Sy = clip2Sy * Scale + drawY;
				clip2Ex = clip2Ex * Scale + drawX;
				clip2Ey = clip2Ey * Scale + drawY;
				// Adding drawX and then subtracting it cancels, so the rectangle passed is the
				// guard rectangle multiplied by Scale.
				g.ClipRect(clip2Sx - drawX, clip2Sy - drawY, clip2Ex - clip2Sx, clip2Ey - clip2Sy, true);
				// Positions of the left and right space areas, which the space Sebs and the render
				// callbacks use.
				float leftStringX = rx + lw - (width - textAdd) / 2f;
				float rightStringX = rx + balloonWidth - rw - rightSpace_ + (width - textAdd) / 2f;
				float stringY = ry;
				// Corners 0, 2, 6 and 8 are drawn once, edges 1 and 7 are tiled across, 3 and 5
				// are tiled down, centre 4 is tiled both ways, and 9 is the tail under x.
				if (seb != null) {
					seb.DrawFrame(g, rx, ry, res, 0);
					DrawRepeat(g, rx + lw, ry, balloonWidth - lw - rw, -1, seb, 1);
					seb.DrawFrame(g, rx + balloonWidth - rw, ry, res, 2);
					DrawRepeat(g, rx, ry + th, -1, balloonHeight - th - bh, seb, 3);
					DrawRepeat(g, rx + lw, ry + th, balloonWidth - lw - rw, balloonHeight - th - bh, seb, 4);
					DrawRepeat(g, rx + balloonWidth - rw, ry + th, -1, balloonHeight - th - bh, seb, 5);
					seb.DrawFrame(g, rx, ry + balloonHeight - bh, res, 6);
					DrawRepeat(g, rx + lw, ry + balloonHeight - bh, balloonWidth - lw - rw, -1, seb, 7);
					seb.DrawFrame(g, rx + balloonWidth - rw, ry + balloonHeight - bh, res, 8);
					if (isTail_) {
						seb.DrawFrame(g, x - 5f, y - 6f, res, 9);
					}
				}
				// Text y sits 4 units below the frame top, plus topSpace_.
				ry = y - balloonHeight + 2f + topSpace_;
				float textX = rx + lw + leftSpace_ - (width - textAdd) / 2f;
				// Centres a shrunken font in the 9-unit line, so size 7 moves the text down by 1.
				float textY = ry + (9 - fontSize) / 2f;
				// Any '<' in the text selects DrawString2; otherwise DrawString is used.
				bool withColorTag = Text.Contains('<');
				// The shadow uses the text with color tags removed and pictographs hidden; it is
				// drawn once at +0.5 on weak devices, otherwise at +0.5 and +0.25, and pictograph
				// visibility is restored afterwards.
				if (isShadow_) {
					bool pic = TextLayout.IsPictographVisible();
					TextLayout.SetPictographVisible(false);
					g.SetColor(shadowColor_);
					string str = TextLayout.RemoveColorTag(Text);
					if (BririlinPlugin.IsWeakDrawDevice()) {
						if (withColorTag) {
							g.DrawString2(str, textX, textY + 0.5f);
						} else {
							g.DrawString(str, textX, textY + 0.5f);
						}
					} else {
						if (withColorTag) {
							g.DrawString2(str, textX, textY + 0.5f);
							g.DrawString2(str, textX, textY + 0.25f);
						} else {
							g.DrawString(str, textX, textY + 0.5f);
							g.DrawString(str, textX, textY + 0.25f);
						}
					}
					TextLayout.SetPictographVisible(pic);
				}
				g.SetColor(TextColor);
				if (withColorTag) {
					g.DrawString2(Text, textX, textY);
				} else {
					g.DrawString(Text, textX, textY);
				}
				if (leftSpaceSeb_ != null) {
					// Centres the space frame vertically on the font height, offset by
					// bounding-rect elements 0 and 1.
					short [] bound = leftSpaceSeb_.GetBoundingRect(leftSpaceSebFrame_);
					leftSpaceSeb_.DrawFrame(g, leftStringX - bound[0],
						ry - bound[1] + (f.GetHeight() - bound[3]) / 2f,
						leftSpaceSeb_.Resource.img, leftSpaceSebFrame_);
				}
				if (rightSpaceSeb_ != null) {
					short [] bound = rightSpaceSeb_.GetBoundingRect(rightSpaceSebFrame_);
					rightSpaceSeb_.DrawFrame(g, rightStringX - bound[0] + 1f,
						ry - bound[1] + (f.GetHeight() - bound[3]) / 2f,
						rightSpaceSeb_.Resource.img, rightSpaceSebFrame_);
				}
				// render2_ takes precedence; both rectangles run from 4 above the top frame's
				// bottom edge to 5 below the bottom frame's top edge, measured from the original
				// ry.
				if (render2_ != null) {
					leftSpaceRect_.Set(leftStringX, stringY + th - 4f, leftStringX + leftSpace_, stringY + balloonHeight - bh + 5f);
					rightSpaceRect_.Set(rightStringX, stringY + th - 4f, rightStringX + rightSpace_, stringY + balloonHeight - bh + 5f);
					render2_(g, ry, leftSpaceRect_, rightSpaceRect_, Frame);
				} else if (render_ != null) {
					leftSpaceRect_.Set(leftStringX, stringY + th - 4f, leftStringX + leftSpace_, stringY + balloonHeight - bh + 5f);
					rightSpaceRect_.Set(rightStringX, stringY + th - 4f, rightStringX + rightSpace_, stringY + balloonHeight - bh + 5f);
					render_(g, ry, leftSpaceRect_, rightSpaceRect_);
				}
				// Pops the clip pushed by ClipRect above, so it stays inside the same branch.
				g.PopClip();
			}
			g.PopFont();
			g.EndLocalCoordination();
			g.PopMatrix();
			Frame++;
		}
		
		/// <summary>
		/// Tiles one sprite over width by height, trimming the last tile; -1 means the sprite's own
		/// size from elements 4 and 5, so a width of 25 with a 10-wide sprite draws tiles of 10, 10
		/// and 5.
		/// </summary>
		private void DrawRepeat(Graphics g, float x, float y, int width, int height, Seb seb, int frame)
		{
			int [] sprite = seb.GetSprite(frame, 0);
			if (width == -1) {
				width = sprite[4];
			}
			if (height == -1) {
				height = sprite[5];
			}
			for (int h = 0; h < height; ) {
				int nh = height - h;
				if (nh > sprite[5]) {
					nh = sprite[5];
				}
				for (int w = 0; w < width; ) {
					int nw = width - w;
					if (nw > sprite[4]) {
						nw = sprite[4];
					}
					g.DrawImage(seb.Resource.img[sprite[1]],
						x + w, y + h, sprite[2], sprite[3], nw, nh);
					w += nw;
				}
				h += nh;
			}
		}
		
		/// <summary>
		/// The max is applied before the min, so when min is greater than max the result is min.
		/// </summary>
		private static float Clamp(float val, float min, float max)
		{
			if (val > max) {
				val = max;
			}
			if (val < min) {
				val = min;
			}
			return val;
		}
		
		private static float ClampMin(float val, float min)
		{
			if (val < min) {
				return min;
			}
			return val;
		}
		
		private static float ClampMax(float val, float max)
		{
			if (val > max) {
				return max;
			}
			return val;
		}
	}
}
