/*
 * Lays out and draws marked-up text that is revealed one character at a time. SetText passes the
 * text through Replace and then _makeTextBlocks, which scans the translated string and acts on
 * tags for color, size, style, blink, position, pictographs, bold outline and buttons. It wraps
 * lines to the box and splits the result into positioned TextBlock runs. Frame advances pos_ from
 * elapsed time and speed_, and the instance Draw gives each run the count of units still to
 * reveal, each run returning how many it used. The static Draw and StringWidthF overloads build
 * layouts on demand and keep them in a shared, growable cache keyed by the text and each layout
 * input, while pictographs come from a static registry that both layout and drawing read.
 */
namespace bririlin.unity.ui
{
    using System.Collections.Generic;
    using bririlin.unity.graphics;
    using bririlin.unity.util;
    using java;
    using java.lang;
    using System;
    using System.Linq;
    using cfg = bririlin.common.cfg.Config;

    /// <summary>
    /// Instance settings are set first and take effect at the next SetText, because _makeTextBlocks
    /// reads them; the instance Draw re-lays out by itself only when the graphics scale changes.
    /// </summary>
    public class TextLayout
    {

        /// <summary>
        /// One run drawn with a single font, color, blink and bold setting, or one pictograph or
        /// one button. Its x_ and y_ are relative to the layout origin and are set by
        /// _makeTextBlocks once the run's line is complete.
        /// </summary>
        internal class TextBlock
        {
            /// <summary>
            /// Indices into each int[] sprite record returned by GetSprites: image id, source
            /// rectangle, destination offset and blend fields. A negative id marks a sprite that
            /// Draw skips.
            /// </summary>
            private const int SPRITE_ID = 1;
            private const int SPRITE_SX = 2;
            private const int SPRITE_SY = 3;
            private const int SPRITE_W = 4;
            private const int SPRITE_H = 5;
            private const int SPRITE_X = 6;
            private const int SPRITE_Y = 7;
            private const int SPRITE_BLEND_TYPE = 10;
            private const int SPRITE_BLEND_EXTRA = 11;

            /// <summary>
            /// Blend types found in a sprite record. Draw maps each type other than normal onto one
            /// of the RENDER_ operators below; subtraction is pushed through the addition operator
            /// with a second ratio of 255.
            /// </summary>
            private const int BLEND_NORMAL = 0;
            private const int BLEND_ADDITION = 1;
            private const int BLEND_SUBTRACTION = 2;
            private const int BLEND_MULTIPLICATION = 3;

            private const int RENDER_SRC_DST_RATIO = 0;
            private const int RENDER_ADDITION = 1;
            private const int RENDER_MULTIPLICATION = 2;

            /// <summary>
            /// Owning layout; Draw reads its draw_ counter to pick the frame of an endlessly
            /// animated pictograph.
            /// </summary>
            protected TextLayout parent_;

            public Font font_;

            public int color_;

            public string text_;

            public float x_;
            public float y_;

            /// <summary>
            /// Blink half-period in Frame calls, where 0 means always shown. blinkCnt_ counts from
            /// 0 to 2 * blink_ - 1, and the run is hidden while the count is at least blink_: with
            /// blink_ 10 it shows for 10 frames, then hides for 10.
            /// </summary>
            public int blink_;

            public int  blinkCnt_;

            /// <summary>
            /// Advance width of the run, added up character by character during layout; for a
            /// pictograph or button it is the reserved width.
            /// </summary>
            public float width_;

            public bool isButton_;
            public bool isPictograph_;

            /// <summary>
            /// Comma-split tag value. For a pictograph: key, frame (or ∞), wait, x and y offsets.
            /// For a button: kind, then color.
            /// </summary>
            public string[] pictographParam_;

            /// <summary>
            /// Index where the run starts in the translated string with &lt;br&gt; expanded, or -1
            /// while it holds no character. At the end of layout, start_ and length_ cut the final
            /// text_ out of that string.
            /// </summary>
            internal int start_;

            /// <summary>
            /// Characters spanned from start_, including merged characters that add no width and
            /// were not appended to text_ while measuring.
            /// </summary>
            internal int length_;

            /// <summary>
            /// Outline color for bold drawing; -1 until a &lt;bo=&gt; tag sets it.
            /// </summary>
            internal int borderColor_;

            internal bool isBold_;

            /// <summary>
            /// Starts with empty text and start_ -1, so a run that never receives a character keeps
            /// empty text_ and is ignored by GetHeight and GetNextHeight.
            /// </summary>
            public TextBlock(TextLayout parent, Font font, int color, float x, float y, int blink)
            {
                this.parent_ = parent;
                this.font_ = new Font(font);
                this.color_ = color;
                this.x_ = x;
                this.y_ = y;
                this.blink_ = blink;
                this.text_ = "";
                start_ = -1;
                length_ = 0;
                borderColor_ = -1;
                isBold_ = false;
            }

            /// <summary>
            /// Draws this run at (x + x_, y + y_) and returns how many of the len reveal units it
            /// used; the caller subtracts that and stops at zero. Text returns min(len, text
            /// length) even when blinked off or culled, so hidden runs still use up their share,
            /// and pictographs and buttons count as one. boxY and boxH give the vertical window,
            /// and a boxH of -1 turns culling off.
            /// </summary>
            public int Draw(Graphics g, float x, float y, float boxY, float boxH, int len)
            {
                float tx = this.x_;
                float ty = this.y_;

                // compatible has for loop
                // when set break should call PopMatrix()
                if (g.CheckLocalMatrix())
                {
                    // With a local matrix active, the run offset goes into the matrix instead of
                    // the coordinates, and tx and ty are zeroed so the offset is not applied
                    // twice. The finally block pops it on every return path.
                    g.PushMatrix(Matrix.TranslateTemporary(tx, ty));
                    tx = ty = 0;
                }

                try
                {
                    if (this.isPictograph_)
                    {
                        int drawCnt = 1;
                        // A pictograph counts as one reveal unit. With nothing left to reveal it
                        // returns 0, so the caller's count is unchanged.
                        if (len == 0)
                        {
                            return 0;
                        }
                        // An unregistered key draws nothing but still uses its unit, matching the
                        // 1 that SetText counted in length_.
                        Pictograph pic = TextLayout.GetPictograph(pictographParam_[0]);
                        if (pic == null)
                        {
                            return drawCnt;
                        }
                        int frame = pic.Frame;
                        int wait = pic.Wait;
                        int paramX = pic.X;
                        int paramY = pic.Y;
                        // Tag parameters override the registered defaults only when present and
                        // non-empty, so "<pic=k,,4>" keeps the default frame and sets only the
                        // wait. "∞" selects animation through all frames.
                        if (1 < pictographParam_.Length && pictographParam_[1].Length > 0)
                        {
                            if (pictographParam_[1] == "∞")
                            {
                                frame = -1;
                            }
                            else
                            {
                                frame = int.Parse(pictographParam_[1]);
                            }
                        }
                        if (2 < pictographParam_.Length && pictographParam_[2].Length > 0)
                        {
                            wait = int.Parse(pictographParam_[2]);
                        }
                        if (3 < pictographParam_.Length && pictographParam_[3].Length > 0)
                        {
                            paramX = int.Parse(pictographParam_[3]);
                        }
                        if (4 < pictographParam_.Length && pictographParam_[4].Length > 0)
                        {
                            paramY = int.Parse(pictographParam_[4]);
                        }
                        x += paramX;
                        y += paramY;
                        // Wait is raised to at least 1 because it divides the draw counter below.
                        if (wait < 1)
                        {
                            wait = 1;
                        }
                        if (frame == -1)
                        {
                            // Animation advances once per wait calls to the layout's Draw. With
                            // wait 3 and 4 frames, draw_ 10 gives 10 / 3 = 3, and 3 % 4 selects
                            // frame 3.
                            frame = (parent_.draw_ / wait) % pic.Seb.GetMaxFrame();
                        }
                        else if (frame >= pic.Seb.GetMaxFrame())
                        {
                            // Clamped to the last frame, as in layout, so the bounding rect
                            // lookup stays in range.
                            frame = pic.Seb.GetMaxFrame() - 1;
                        }
                        // Sprite coordinates are scaled by the font height over 12. A 24 px font
                        // gives 2, so a sprite 10 px wide is drawn 20 px wide.
                        float scale = this.font_.GetHeight() / 12.0f;
                        // フレームのBounding領域外であれば終了
                        short[] bound = pic.Seb.GetBoundingRect(frame);
                        // Culls against the frame's bounding rectangle, using bound[1] as its top
                        // offset and bound[1] + bound[3] as its bottom. The frame is skipped when
                        // its bottom is above boxY or its top is below boxY + boxH.
                        if (boxH != -1)
                        {
                            if (y + this.y_ + (bound[1] + bound[3]) * scale < boxY ||
                                boxY + boxH < y + this.y_ + bound[1] * scale)
                            {
                                return drawCnt;
                            }
                        }
                        // The static visibility switch hides each pictograph while still using its
                        // reveal unit, so the rest of the text reveals on the same schedule.
                        if (!pictographVisible_)
                        {
                            return drawCnt;
                        }
                        foreach (int[] sprite in pic.Seb.GetSprites(frame))
                        {
                            if (sprite[SPRITE_ID] < 0)
                            {
                                continue;
                            }
                            bool pushedMode = false;
                            // A blend other than normal pushes a render mode that has to be popped
                            // after the sprite; pushedMode records this so the pop matches the
                            // push.
                            if (sprite[SPRITE_BLEND_TYPE] != BLEND_NORMAL)
                            {
                                pushedMode = true;
                            }
                            if (pushedMode)
                            {
                                // The blend alpha is the top byte of the extra field. When the
                                // graphics is already in ratio mode with a source ratio below
                                // full, the two combine: alpha 200 under ratio 128 gives 200 * 128
                                // / 255 = 100.
                                int alpha = (int)((sprite[SPRITE_BLEND_EXTRA] & 0xff000000) >> 24 & 0xff);
                                if (g.GetRenderModeOperator() == RENDER_SRC_DST_RATIO
                                    && g.GetRenderModeSrcRatio() != 255)
                                {
                                    alpha = (alpha * g.GetRenderModeSrcRatio() / 255);
                                    if (alpha > 255)
                                    {
                                        alpha = 255;
                                    }
                                }
                                // Addition passes 255 - alpha as the second ratio; subtraction and
                                // multiplication pass 255.
                                if (sprite[SPRITE_BLEND_TYPE] == BLEND_ADDITION)
                                {
                                    g.PushRenderMode(RENDER_ADDITION, alpha, (byte)(255 - alpha));
                                }
                                else if (sprite[SPRITE_BLEND_TYPE] == BLEND_SUBTRACTION)
                                {
                                    g.PushRenderMode(RENDER_ADDITION, alpha, 255);
                                }
                                else if (sprite[SPRITE_BLEND_TYPE] == BLEND_MULTIPLICATION)
                                {
                                    g.PushRenderMode(RENDER_MULTIPLICATION, alpha, 255);
                                }
                            }
                            float dx, dy;
                            int width, height;
                            dx = x + tx + sprite[SPRITE_X] * scale;
                            dy = y + ty + sprite[SPRITE_Y] * scale;
                            // The scaled size is truncated after adding 0.01, so a value that
                            // should be 15 but is computed as 14.995 still gives 15.
                            width = (int)(sprite[SPRITE_W] * scale + 0.01f);
                            height = (int)(sprite[SPRITE_H] * scale + 0.01f);
                            // The pictograph's own transform wraps only this sprite's draw and is
                            // popped right after it.
                            if (!pic.Transform.IsIdentity())
                            {
                                g.PushMatrix(pic.Transform);
                            }
                            // The source rectangle is the unscaled sprite region, and the
                            // destination uses the scaled position and size.
                            g.DrawScaledImage(pic.Seb.Resource.img[sprite[SPRITE_ID]],
                                                dx, dy, width, height,
                                              sprite[SPRITE_SX], sprite[SPRITE_SY],
                                              sprite[SPRITE_W], sprite[SPRITE_H]);
                            if (!pic.Transform.IsIdentity())
                            {
                                g.PopMatrix();
                            }
                            if (pushedMode)
                            {
                                g.PopRenderMode();
                            }
                        }
                        return drawCnt;
                    }

                    // Buttons are drawn by the library at a fixed large size and scaled down, not
                    // measured; layout reserved font height + 2 for them.
                    if (this.isButton_)
                    {
                        float DRAWING_BUTTON_FONT_SIZE = 400f;
                        float x2 = this.font_.GetHeight() / 2.0f;
                        float y2 = x2 + 1.0f;
                        // Parameter 0 is the button kind and optional parameter 1 its color, 0
                        // when absent.
                        int kind = int.Parse(pictographParam_[0]);
                        int color = 0;
                        if (pictographParam_.Length > 1)
                        {
                            color = int.Parse(pictographParam_[1]);
                        }
                        // Moves to the block, offset by half the font height (plus 1
                        // horizontally), and draws the button there at 100 / 400, a quarter of
                        // its size. A 24 px font offsets by (13, 12).
                        g.PushMatrix(Matrix.TranslateTemporary((int)(x + tx) + y2, (int)(y + ty) + x2));
                        g.PushMatrix(Matrix.ScaleTemporary(100f / DRAWING_BUTTON_FONT_SIZE, 100f / DRAWING_BUTTON_FONT_SIZE, 0f, 0f));
                        R.Library.Kairolib.DrawButtons(g, 0, 0, kind, color, true);
                        g.PopMatrix();
                        g.PopMatrix();
                        return 1;
                    }

                    // Text reveals a prefix. With len 3 on the run "Hello", only "Hel" is drawn
                    // and 3 is returned.
                    int length = len;
                    if (length > this.text_.Length)
                    {
                        length = this.text_.Length;
                    }
                    // A run that is blinked off, or one with nothing left to reveal, draws nothing
                    // but still reports its clamped length.
                    if ((blink_ > 0 && blinkCnt_ >= blink_) || len == 0)
                    {
                        return length;
                    }
                    if (boxH != -1)
                    {
                        // Culls the run against the vertical window, using its font height as the
                        // run height.
                        if (y + this.y_ + this.font_.GetHeight() < boxY || boxY + boxH < y + this.y_)
                        {
                            return length;
                        }
                    }
                    g.SetColor(color_);
                    if (length >= this.text_.Length)
                    {
                        // The bold outline is used only when the color's top byte is 0xff;
                        // translucent colors are drawn plainly.
                        if (!isBold_ || isPictograph_ || isButton_ || ((color_ >> 24) & 0xff) != 0xff)
                        {
                            this.font_.Draw(g, text_, x + tx, y + ty);
                        }
                        else
                        {
                            DrawStringBold(g, this.font_, text_, x + tx, y + ty, borderColor_);
                        }
                    }
                    else
                    {
                        if (!isBold_ || isPictograph_ || isButton_ || ((color_ >> 24) & 0xff) != 0xff)
                        {
                            this.font_.Draw(g, text_.Substring(0, length), x + tx, y + ty);
                        }
                        else
                        {
                            DrawStringBold(g, this.font_, text_.Substring(0, length), x + tx, y + ty, borderColor_);
                        }
                    }
                    return length;
                }
                finally
                {
                    if (g.CheckLocalMatrix())
                    {
                        g.PopMatrix();
                    }
                }
            }

            /// <summary>
            /// Pushes the run's font so the graphics bold routine draws with it, then restores the
            /// previous font.
            /// </summary>
            private void DrawStringBold(Graphics g, Font font, String text, float x, float y, int color)
            {
                g.PushFont(font);
                g.DrawStringBold(text, x, y, color);
                g.PopFont();
            }

            /// <summary>
            /// Releases the font and drops the text; the run cannot be drawn after this.
            /// </summary>
            public void Dispose()
            {
                this.font_.Dispose();
                this.font_ = null;
                this.text_ = null;
            }
        }

        /// <summary>
        /// Anchor bits: the low three select horizontal alignment and the next three select
        /// vertical alignment, so layout splits anchor_ with the masks 0x07 and 0x70.
        /// </summary>
        private const int ANCHOR_LEFT = 1;
        private const int ANCHOR_HCENTER = 2;
        private const int ANCHOR_RIGHT = 4;
        private const int ANCHOR_TOP = 16;
        private const int ANCHOR_VCENTER = 32;
        private const int ANCHOR_BOTTOM = 64;

        /// <summary>
        /// Shared pictograph registry keyed by tag name, read by both layout and TextBlock.Draw.
        /// </summary>
        static private Dictionary<string, Pictograph> pictographList_ = new Dictionary<string, Pictograph>();
        private Font font_;
        private int color_;
        private string text_;
        /// <summary>
        /// Hash of text_, stored with it. The static paths hash the text once and pass that hash to
        /// the private SetText and to the cache.
        /// </summary>
        private int textHashCode_;
        /// <summary>
        /// Reveal length: text characters plus one per pictograph or button, the same units that
        /// TextBlock.Draw returns.
        /// </summary>
        private int length_;

        internal TextBlock[] textBlocks_ = new TextBlock[0];
        /// <summary>
        /// Box size, where -1 means unbounded. A width of -1 turns off wrapping and the overArea_
        /// check. A height of -1 keeps auto-scale from shrinking multi-line text, and vertical
        /// anchoring then works around the origin.
        /// </summary>
        private float width_;
        private float height_;
        /// <summary>
        /// Reveal position in thousandths of a unit; Draw reveals pos_ / 1000 units.
        /// </summary>
        private int pos_;
        /// <summary>
        /// Reveal rate: pos_ grows by speed_ every 50 ms, so the default 1000 reveals one unit per
        /// 50 ms.
        /// </summary>
        private int speed_;
        /// <summary>
        /// Millisecond time the reveal started; it stays 0 until the first Frame or Flush.
        /// </summary>
        private long beginTime_;
        private int lineSpace_;
        private int anchor_;
        /// <summary>
        /// Widest line found by the last layout.
        /// </summary>
        private float textWidth_;
        /// <summary>
        /// When set, a '。' or '、' that would overflow hangs past the line end instead of wrapping.
        /// </summary>
        private bool format_;
        private int frame_;
        /// <summary>
        /// Counts instance Draw calls and stops at int.MaxValue; it drives endless pictograph
        /// animation.
        /// </summary>
        private int draw_;
        private bool autoScale_;
        /// <summary>
        /// Graphics scale the runs were laid out for; Draw re-lays out when it changes.
        /// </summary>
        private float scaleRatio_;
        /// <summary>
        /// Debug-only threshold. Draw frames the box in red when auto-scaling shrank the font below
        /// it, and -1 means the layout's own font height.
        /// </summary>
        private int textCheckSize_;
        private bool multiLine_;
        private bool localizeFontEnable_;
        /// <summary>
        /// Set once SetText has applied its one-time rescale by Font.requestFontScale_. SetFontSize
        /// and SetFont clear it, so a new font gets rescaled again.
        /// </summary>
        private bool adjustFontSize_;
        public bool overArea_;
        /// <summary>
        /// Debug switch that makes each bounded layout draw a green frame 2 px outside its box.
        /// </summary>
        private static bool renderRectVisible_ = false;
        private Font fontBuf_ = new Font();
        private static bool pictographVisible_ = true;
        /// <summary>
        /// Word substitutions that Replace applies to each text before layout or measuring.
        /// </summary>
        private static Dictionary<string, string> replaceTable_ = new Dictionary<string, string>();

        /// <summary>
        /// Recognized tags. The array index is the tag's article number in _makeTextBlocks, and a
        /// tag containing '=' matches any value after its prefix.
        /// </summary>
        readonly static string[] TAG = new string[]{
	        "<co=>",
	        "</co>",
            "<si=>",
	        "</si>",
            "<st=>",
	        "</st>",
            "<bl=>",
	        "</bl>",
            "<po=>",
            "<pic=>",
            "<bo=>",
	        "</bo>",
            "<btn=>"
        };

        /// <summary>
        /// Shared layout cache used by the static Draw and StringWidthF. It starts with
        /// DEFAULT_CACHE_SIZE empty slots, and AddCache grows it when no slot can be reused.
        /// </summary>
        readonly static int DEFAULT_CACHE_SIZE = 20;
        private static Cache[] cache_ = null;

        private static Font fontBuf2_ = new Font();

        /// <summary>
        /// Fills each slot with an empty Cache, so lookups never meet a null slot.
        /// </summary>
        static TextLayout()
        {
            cache_ = new Cache[DEFAULT_CACHE_SIZE];
            for (int i = 0; i < cache_.Length; i++)
            {
                cache_[i] = new Cache();
            }
        }

        [Obsolete("互換性のため残してますが、使う必要ありません。キャッシュは自動的に拡張されます。")]
        static public void SetCacheSize(int size)
        {
            ClearCache();
            cache_ = new Cache[size];
            for (int i = 0; i < cache_.Length; i++)
            {
                cache_[i] = new Cache();
            }
        }

        /// <summary>
        /// Disposes each cached layout, leaving the slots empty but the array length unchanged.
        /// </summary>
        static public void ClearCache()
        {
            for (int i = 0; i < cache_.Length; i++)
            {
                if (!cache_[i].IsEmpty)
                {
					cache_ [i].Dispose ();
                }
            }
        }

        /// <summary>
        /// A default layout auto-scales only when the language is not Japanese, and keeps localized
        /// fonts on.
        /// </summary>
        public TextLayout()
            : this(Language.Japanese() == false, true)
        {
            ;
        }

        public TextLayout(bool autoScale, bool localizeFontEnable = true)
        {
            Init();
            this.autoScale_ = autoScale;
            this.localizeFontEnable_ = localizeFontEnable;
        }

        /// <summary>
        /// Resets font, color, text and timing to their defaults: black text, an unbounded box,
        /// speed 1000, top-left anchor, multi-line, and the application's current scale ratio. It
        /// leaves autoScale_ and any earlier textBlocks_ as they are until the next SetText.
        /// </summary>
        public void Init()
        {
            this.font_ = new Font();
            this.color_ = Graphics.GetColorOfRGB(0, 0, 0);
            this.text_ = "";
            this.textHashCode_ = this.text_.GetHashCode();
            this.pos_ = 0;
            this.beginTime_ = 0;
            this.width_ = -1;
            this.height_ = -1;
            this.speed_ = 1000;
            this.lineSpace_ = Graphics.GetLineSpace();
            this.textWidth_ = 0;
            this.anchor_ = ANCHOR_TOP | ANCHOR_LEFT;
            this.format_ = false;
            this.multiLine_ = true;
            SetGraphicsScale(IApplication.GetCurrentApp().GetScaleRatio());
        }

        /// <summary>
        /// Null becomes empty. Replace runs before hashing, so the stored text and hash match what
        /// is laid out.
        /// </summary>
        public void SetText(String text)
        {
            if (text == null)
            {
                text = "";
            }
            text = Replace(text);
            int hashCode = text.GetHashCode();
            SetText(text, hashCode);
        }

        /// <summary>
        /// Stores the text, restarts the reveal and lays it out. With autoScale_ and a positive
        /// height, the font shrinks one size at a time, re-laying out at each step, until the text
        /// fits or size 1 is reached. The shrunken font lives only in the runs, because font_ is
        /// restored from backup at the end.
        /// </summary>
        private void SetText(String text, int hashCode)
        {
            this.text_ = text;
            this.textHashCode_ = hashCode;
            this.pos_ = 0;
            this.beginTime_ = 0;
            // 日本語以外はフォントサイズが小さすぎてレイアウトできない場合があるので補正
            if (!adjustFontSize_ && multiLine_)
            {
                int size = font_.GetHeight() * 100 / Font.requestFontScale_;
                font_.SetSize(size * 100 / Font.requestFontScale_, false);
                adjustFontSize_ = true;
            }
            _makeTextBlocks();
            // The snapshot is taken after the rescale above, so that rescale persists while the
            // shrink steps below are undone at the end.
            Font backup = new Font(this.font_);
            if (autoScale_ && height_ > 0)
            {
                if (multiLine_ && height_ > 0)
                {
                    // Allows one pixel of slack, so a box 100 high accepts text 101 high. Each
                    // step lowers the font by one and lays out again, so long text costs several
                    // layouts.
                    while (height_ + 1 < GetHeight())
                    {
                        int size = this.font_.GetHeight() - 1;
                        font_.SetSize(size, false);
                        _makeTextBlocks();
                        if (size == 1)
                        {
                            break;
                        }
                    }
                    // If even the smallest size overflows, height_ is widened to fit the content.
                    // That changes the box later used for clipping, culling and vertical
                    // anchoring.
                    if (height_ < GetHeight())
                    {
                        height_ = GetHeight(); // too small
                    }
                }
                else if (!multiLine_ && width_ > 0)
                {
                    // Single-line text shrinks until its widest line fits the width.
                    while (width_ < textWidth_)
                    {
                        int size = this.font_.GetHeight() - 1;
                        font_.SetSize(size, false);
                        _makeTextBlocks();
                        if (size == 1)
                        {
                            break;
                        }
                    }
                }
            }
            // Counts reveal units to match what TextBlock.Draw returns, so Flush and IsEnd agree
            // with what is drawn.
            this.length_ = 0;
            for (int i = 0; i < textBlocks_.Length; i++)
            {
                if (textBlocks_[i].isPictograph_)
                {
                    length_ += 1;
                }
                else if (textBlocks_[i].isButton_)
                {
                    length_ += 1;
                }
                else
                {
                    length_ += textBlocks_[i].text_.Length;
                }
            }
            this.font_ = backup;
        }

        public String GetText()
        {
            return this.text_;
        }

        /// <summary>
        /// Rebuilds textBlocks_ from text_ in one pass over the translated string. Tags change the
        /// running font, color, blink, bold and anchors and close the current run. Characters are
        /// measured and appended to the open run. Each line feed, explicit or from wrapping,
        /// positions that line's runs horizontally. After the pass the whole text is shifted for
        /// vertical anchoring and overArea_ is computed.
        /// </summary>
        private void _makeTextBlocks()
        {
            overArea_ = false;
            // Empty text yields no runs and returns before any of the pushes below, so no matching
            // pop is needed.
            if (text_.Length == 0)
            {
                textBlocks_ = new TextBlock[0];
                return;
            }

            Profiler.BeginSample("makeTextBlocks");
            try
            {
                Graphics.PushAutoTextLayout(false);
                //double accent sign
                //avoid to draw the 2 letters at different
                //positions in list game
                bool wordWrap = false;
                // Word wrapping is used only for layouts that are not Japanese-style, are
                // multi-line and contain at least one space; otherwise lines may break at any
                // character.
                if (!Language.IsJapaneseStyleTextLayout() && multiLine_ && text_.Contains(' '))
                {
                    //The case of english or chinese
                    wordWrap = true;
                }
                // backup keeps font_, so a localize-scaled font can replace it for this pass and
                // be put back in finally.
                Font backup = this.font_;
                if (!localizeFontEnable_)
                {
                    Font.PushLocalizeSetting(false);
                }
                // The localize pushes here are matched by pops in finally in reverse order: the
                // scale one first, then the disable one.
                bool needFontSizeAdjust = this.font_.IsNeedLocalizeScale();
                if (needFontSizeAdjust)
                {
                    this.font_ = new Font(this.font_);
                    this.font_.SetSize(this.font_.GetLocalizeScale());
                    Font.PushLocalizeSetting(false);
                }

                try
                {
                    Font.LT_DISABLE_TEXTLAYOUT = true;


                    int blink = 0;
                    int color = this.color_;
                    int horz = anchor_ & 0x07;
                    int vert = anchor_ & 0x70;
                    // Running font for the pass, built from font_ and adjusted to the graphics
                    // scale. Size and style tags change it, and each new run is created from its
                    // current state.
                    Font font = new Font(this.font_);
                    font.AdjustFontSize(scaleRatio_);
                    // lineHeight starts at the base font height and grows to the tallest size set
                    // on the line.
                    int lineHeight = this.font_.GetHeight();
                    float x = 0;
                    float y = 0;
                    float lineWidth = 0;
                    int lineStart = 0;
                    textWidth_ = 0;
                    // Layout works on the translated text with <br> turned into newlines, so
                    // start_ indexes this string rather than text_.
                    String str = StringUtil.Replace(Language.TranslateText(text_, true), "<br>", "\n");
                    // first asks the next visible character to open a new run; kankaku marks the
                    // start of a word for word wrapping.
                    bool first = true;
                    bool kankaku = true;
                    int borderColor = -1;
                    bool isBold = false;

                    TextBlock currentBlock = null;

                    // vec collects runs in order; lineStart is the index of the first run on the
                    // current line.
                    FastVector vec = new FastVector();
                    for (int i = 0; i < str.Length; i++)
                    {
                        char c = str.CharAt(i);
                        bool pictograph = false;
                        bool isButton = false;
                        int pictographWidth = 0;
                        String[] param = null;
                        int tagIndex;

                        //-------------------------------
                        // get char
                        //-------------------------------
                        if (c == '<')
                        {
                            // A '<' with no later '>' is laid out as an ordinary character, as is
                            // one whose tag is not in TAG.
                            if ((tagIndex = str.IndexOf('>', i)) != -1)
                            {
                                // length of tag limitation is 32 
                                if ((tagIndex - i) > 32)
                                {
                                    continue;
                                }

                                int article = -1;
                                String actTag = str.SubstringJ(i, tagIndex + 1);
                                for (int j = 0; j < TAG.Length; j++)
                                {
                                    // Matches exactly, or by the part up to '=' when both have a
                                    // value, so "<co=ff0000>" matches "<co=>" at index 0.
                                    if (TAG[j].CompareTo(actTag) == 0
                                        || ((TAG[j].IndexOf('=') != -1) && (actTag.IndexOf('=') != -1)
                                            && actTag.StartsWith(TAG[j].Substring(0, TAG[j].IndexOf('=') + 1))))
                                    {
                                        article = j;
                                        break;
                                    }
								}

                                if (article != -1)
                                {
                                    // Jumps to the tag's '>'; the loop increment then lands on the
                                    // next character.
                                    i = tagIndex;
                                    int value = 0;
                                    int value2 = 0;
                                    String str2 = "";
                                    if (actTag.IndexOf('=') != -1)
                                    {
                                        // The value is parsed twice: value as decimal and value2
                                        // as hex, each left at 0 when its parse fails. "<si=20>"
                                        // gives value 20, and "<co=ff8000>" gives value2 0xff8000.
                                        str2 = actTag.SubstringJ(actTag.IndexOf('=') + 1, actTag.Length - 1);
                                        try
                                        {
                                            value = JInteger.ParseInt(str2);
                                        }
                                        catch (Exception)
                                        {
                                            ;
                                        }
                                        try
                                        {
                                            value2 = JInteger.ParseInt(str2, 16);
                                        }
                                        catch (Exception)
                                        {
                                            ;
                                        }
                                        if (article == 0
                                            || article == 10)
                                        {
                                            // Colors also accept decimal r,g,b. "255,128,0" fails
                                            // as hex, so value2 is built as 255 << 16 | 128 << 8 |
                                            // 0 = 0xff8000.
                                            if (value2 == 0
                                                && str2.IndexOf(',') != -1)
                                            {
                                                String[] vals = StringUtil.Split(str2, ",");
                                                if (vals.Length != 0)
                                                {
                                                    value2 |= JInteger.ParseInt(vals[0]) << 16;
                                                }
                                                if (1 < vals.Length)
                                                {
                                                    value2 |= JInteger.ParseInt(vals[1]) << 8;
                                                }
                                                if (2 < vals.Length)
                                                {
                                                    value2 |= JInteger.ParseInt(vals[2]);
                                                }
                                            }
                                        }
                                    }
                                    if (article == 0)
                                    {
                                        color = Graphics.GetColorOfRGB((value2 >> 16) & 0xff,
                                                                    (value2 >> 8) & 0xff,
                                                                    (value2 >> 0) & 0xff);
                                    }
                                    else if (article == 1)
                                    {
                                        // </co> returns to the layout color, not to any color set
                                        // earlier in the text.
                                        color = this.color_;
                                    }
                                    else if (article == 2)
                                    { // <si=20>
                                        // Size tags can only raise the line height; a smaller size
                                        // on the same line keeps the taller height.
                                        font.SetSize(value, true);
                                        if (lineHeight < font.GetHeight())
                                        {
                                            lineHeight = font.GetHeight();
                                        }
                                    }
                                    else if (article == 3)
                                    { // </si>
                                        // </si> restores the base font size.
                                        font.SetSize(this.font_.GetSize(), true);
                                        if (lineHeight < font.GetHeight())
                                        {
                                            lineHeight = font.GetHeight();
                                        }
                                    }
                                    else if (article == 4)
                                    {
                                        font.SetStyle(value);
                                    }
                                    else if (article == 5)
                                    { // </st>
                                        font.SetStyle(this.font_.GetStyle());
                                    }
                                    else if (article == 6)
                                    {
                                        // Later runs blink with this half-period until </bl>.
                                        blink = value;
                                    }
                                    else if (article == 7)
                                    { // </bl>
                                        blink = 0;
                                    }
                                    else if (article == 8)
                                    {
                                        // Letters in the value set alignment: l, c and r
                                        // horizontally, t, m and b vertically. When several of one
                                        // group appear, the later test wins, so "lr" aligns right.
                                        // The pen then returns to the origin.
                                        if (str2.IndexOf('l') != -1)
                                        {
                                            horz = ANCHOR_LEFT;
                                        }
                                        if (str2.IndexOf('c') != -1)
                                        {
                                            horz = ANCHOR_HCENTER;
                                        }
                                        if (str2.IndexOf('r') != -1)
                                        {
                                            horz = ANCHOR_RIGHT;
                                        }
                                        if (str2.IndexOf('t') != -1)
                                        {
                                            vert = ANCHOR_TOP;
                                        }
                                        if (str2.IndexOf('m') != -1)
                                        {
                                            vert = ANCHOR_VCENTER;
                                        }
                                        if (str2.IndexOf('b') != -1)
                                        {
                                            vert = ANCHOR_BOTTOM;
                                        }
                                        x = y = 0;
                                    }
                                    else if (article == 9)
                                    {
                                        // The pictograph's width reserves the frame's right edge
                                        // plus its offsets, scaled the same way as in
                                        // TextBlock.Draw.
                                        pictograph = true;
                                        param = StringUtil.Split(str2, ",");
                                        Pictograph pic = GetPictograph(param[0]);
                                        if (pic != null)
                                        {
                                            int frame = pic.Frame;
                                            if (1 < param.Length && param[1].Length > 0)
                                            {
                                                if (param[1] == "∞")
                                                {
                                                    frame = -1;
                                                }
                                                else
                                                {
                                                    frame = int.Parse(param[1]);
                                                }
                                            }
                                            int paramX = pic.X;
                                            if (3 < param.Length && param[3].Length > 0)
                                            {
                                                paramX = int.Parse(param[3]);
                                            }
                                            // init default ペクトグラフフレームの境界領域に
                                            float max_x, max_y;
                                            if (frame == -1)
                                            {
                                                // An animated pictograph reserves the bounding
                                                // rectangle of all frames. A fixed frame is clamped
                                                // to the last frame and uses its own rectangle.
                                                int[] bound = pic.Seb.GetBoundingRect();
                                                max_x = bound[0] + bound[2];
                                                max_y = bound[1] + bound[3];
                                            }
                                            else
                                            {
                                                if (frame >= pic.Seb.GetMaxFrame())
                                                {
                                                    frame = pic.Seb.GetMaxFrame() - 1;
                                                }
                                                short[] bound = pic.Seb.GetBoundingRect(frame);
                                                max_x = bound[0] + bound[2];
                                                max_y = bound[1] + bound[3];
                                            }
                                            // The far corner goes through the pictograph
                                            // transform, so a scaled or shifted sprite reserves
                                            // its transformed extent.
                                            pic.Transform.MapPoints(ref max_x, ref max_y);

                                            // Example: x offset 0 and right edge 15.3, rounded up
                                            // to 16, plus margin 2 give 18, and a 24 px font
                                            // doubles that to 36.
                                            pictographWidth = paramX + (int)(max_x + 0.9f) + pic.Margin;
                                            float scale = font.GetHeight() / 12.0f;
                                            pictographWidth = (int)(pictographWidth * scale + 0.01f);
                                        }
                                    }
                                    else if (article == 10)
                                    {
                                        // <bo=> sets the outline color and turns bold on; the
                                        // color takes the same hex or r,g,b forms as <co=>.
                                        borderColor = Graphics.GetColorOfRGB((value2 >> 16) & 0xff,
                                                                    (value2 >> 8) & 0xff,
                                                                    (value2 >> 0) & 0xff);
                                        isBold = true;
                                    }
                                    else if (article == 11)
                                    {
                                        isBold = false;
                                    }
                                    // ボタン
                                    else if (article == 12)
                                    {
                                        // Kairolibのボタン描画仕様は文字から20%の透明マージンをつけて
                                        // 描画するので正確な長さの計算までには踏み込まずfontサイズから
                                        // 正方形領域として指定します
                                        int height = font.GetHeight();
                                        isButton = true;
                                        pictographWidth = height + 2; // 1pixel maigin & fot antialias
                                        param = StringUtil.Split(str2, ",");
                                    }
                                    // Any recognized tag ends the current run, so the next
                                    // character starts a new one with the new settings. Tags that
                                    // draw nothing then move on to the next character.
                                    first = true;
                                    // 表示なしタグならcontinue
                                    if (!pictograph && !isButton)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // 半音文字2つの1文字目なら横幅は加算しない
                        bool bOne = false;
                        bool bTwo = false;
                        // bOne marks a character that adds no width after a preceding one above
                        // U+00FF, found by comparing the pair's width with the first character
                        // alone; bTwo marks that the next character merges too. Such characters
                        // join the current run without widening it and never trigger a wrap, so
                        // the group stays together.
                        if (i > 0 && str[i - 1] > 255 && str[i] > 255
                            && font.StringWidthF(str.Substring(i - 1, 2))
                                == font.StringWidthF(str.Substring(i - 1, 1)))
                        {
                            bOne = true;
                            if (i + 1 < str.Length && str[i + 1] > 255
                                && font.StringWidthF(str.Substring(i - 1, 3))
                                    == font.StringWidthF(str.Substring(i - 1, 1)))
                            {
                                bTwo = true;
                            }
                        }

                        // 改行のため横幅は0
                        float chWidth = 0;
                        bool hang = false;
                        if (pictograph)
                        {
                            chWidth = pictographWidth;
                        }
                        else if (isButton)
                        {
                            chWidth = pictographWidth;
                        }
                        else if (c == '\n' || c == '\r')
                        {
                            // 計算を行わない
                        }
                        else if (!bOne)
                        {
                            if (currentBlock != null && !first)
                            {
                                // Measuring the run with the new character and subtracting the run
                                // width includes kerning between neighbors; the first character of
                                // a run is measured alone.
                                chWidth = font.StringWidthF(currentBlock.text_ + c) - currentBlock.width_;
                            }
                            else
                            {
                                chWidth = font.StringWidthF(JString.ValueOf(c));
                            }
                        }
                        // new line or exceed
                        bool lineFeed = (c == '\n');
                        // Overflow test: in a 200 px box with 190 used, a 12 px character wraps.
                        // Explicit newlines and merged characters are never tested.
                        if (!lineFeed
                            && this.width_ != -1 && !bOne
                            && (lineWidth + chWidth > this.width_ - x)
                            && multiLine_) // 行幅オーバーでの行折り返し
                        {
                            // space でなくても、句読点なら挿入しない
                            if (format_ && (c == '。' || c == '、'))
                            {
                                // It hangs past the edge: kept on this line with no width.
                                chWidth = 0;
                                hang = true;
                            }
                            else
                            {
                                lineFeed = true;
                            }
                        }
                        // 英語分かち書き記号"'" '"' '(' ')' 等の設定分かち書き文字で終わる場合
                        // 次の設定分かち書き文字までの長さが横幅をオーバーするときには行改行
                        // 日本語時はここを通らない
                        if (wordWrap && kankaku && c != ' ')
                        {
                            // At each word start, the word is measured up to the next space,
                            // newline or <br> by summing single-character widths, skipping the
                            // tags listed. If it would overflow, the line breaks before it. When
                            // the word is the very first thing in the text, word wrapping is
                            // turned off instead, so the word is broken by characters.
                            int j = str.Length;
                            for (int k = i; k < str.Length; k++)
                            {
                                if ((str.CharAt(k) == ' ') || (str.CharAt(k) == '\n') || str.StartsWith("<br>", k))
                                {
                                    j = k;
                                    break;
                                }
                            }
                            if (j - i > 0)
                            {
                                float width = 0.0f;
                                for (int k = i; k < j; k++)
                                {
                                    char wordChar = str.CharAt(k);
                                    if (wordChar == '<')
                                    {
                                        if (str.StartsWith("<co=", k) || str.StartsWith("<si=", k)
                                            || str.StartsWith("<st=", k) || str.StartsWith("<po=", k)
                                            || str.StartsWith("<bl=", k) || str.StartsWith("</", k)
                                            || str.StartsWith("<br>", k))
                                        {
                                            int l = str.IndexOf('>', k + 1);
                                            if (l != -1)
                                            {
                                                k = l;
                                                continue;
                                            }
                                        }
                                    }
                                    width += font.StringWidthF(JString.ValueOf(wordChar));
                                }
                                if (this.width_ != -1 && lineWidth + width > this.width_ - x)
                                {
                                    if (i == 0)
                                    {
                                        wordWrap = false;
                                    }
                                    else
                                    {
                                        lineFeed = true;
                                    }
                                }
                            }
                            // Cleared so the word is measured only once; the next space sets it
                            // again.
                            kankaku = false;
                        }
                        if (!Language.IsJapaneseStyleTextLayout() && c == ' ')
                        {
                            kankaku = true;
                            // A space at a line break gets no width, so it is not added to any
                            // run.
                            if (lineFeed)
                            {
                                chWidth = 0;
                            }
                        }

                        // 改行処理
                        if (lineFeed)
                        {
                            // Horizontal alignment of the finished line. Centered in a 200 px box,
                            // an 80 px line starts at 200 / 2 - 80 / 2 = 60, and right-aligned at
                            // 120. Without a width, the line is centered on the origin or ends at
                            // it.
                            if (horz == ANCHOR_HCENTER)
                            {
                                if (this.width_ == -1)
                                {
                                    x -= lineWidth / 2;
                                }
                                else
                                {
                                    x = x + (this.width_ - x) / 2 - lineWidth / 2;
                                }
                            }
                            if (horz == ANCHOR_RIGHT)
                            {
                                if (this.width_ == -1)
                                {
                                    x -= lineWidth;
                                }
                                else
                                {
                                    x = this.width_ - lineWidth;
                                }
                            }
                            for (int j = lineStart; j < vec.Size(); j++)
                            {
                                TextBlock tb = (TextBlock)vec.ElementAt(j);
                                // Runs are placed edge to edge from the aligned start.
                                tb.x_ = x;
                                // フォントサイズと行高さの差の 1/2 を乗せる
                                tb.y_ = y + (lineHeight - tb.font_.GetHeight()) / 2;
                                x += tb.width_;
                            }
                            lineWidth = 0;
                            lineStart = vec.Size();
                            x = 0;
                            // The next line begins below this line's tallest font plus the line
                            // space, and its height restarts from the running font.
                            y += lineHeight + lineSpace_;
                            lineHeight = font.GetHeight();
                            first = true;
                        }

                        // Opens a new run only when something will be added: a measured character,
                        // a pictograph, a button, or a merged or hanging character. A '\n' or a
                        // zero-width character opens none.
                        if ((chWidth > 0 || pictograph || isButton || bOne || hang) & first)
                        {
                            currentBlock = new TextBlock(this, font, color, 0, 0, blink);
                            // Pictograph runs skip the bold settings, since they are not drawn as
                            // text.
                            if (!pictograph)
                            {
                                currentBlock.borderColor_ = borderColor;
                                currentBlock.isBold_ = isBold;
                            }
                            vec.AddElement(currentBlock);
                            first = false;
                        }

                        if (pictograph)
                        {
                            // The pictograph takes the open run, and a fresh text run with the
                            // current settings is appended at once. first stays false, so the
                            // characters that follow go into that fresh run.
                            currentBlock.isPictograph_ = true;
                            currentBlock.pictographParam_ = param;
                            currentBlock.width_ = pictographWidth;
                            lineWidth += pictographWidth;
                            if (textWidth_ < lineWidth)
                            {
                                textWidth_ = lineWidth;
                            }
                            currentBlock = new TextBlock(this, font, color, 0, 0, blink);
                            currentBlock.borderColor_ = borderColor;
                            currentBlock.isBold_ = isBold;
                            vec.AddElement(currentBlock);
                        }
                        else if (isButton)
                        {
                            currentBlock.isButton_ = true;
                            currentBlock.pictographParam_ = param;
                            currentBlock.width_ = pictographWidth;
                            lineWidth += pictographWidth;
                            if (textWidth_ < lineWidth)
                            {
                                textWidth_ = lineWidth;
                            }
                            currentBlock = new TextBlock(this, font, color, 0, 0, blink);
                            currentBlock.borderColor_ = borderColor;
                            currentBlock.isBold_ = isBold;
                            vec.AddElement(currentBlock);
                        }
                        else if (chWidth > 0 || bOne || hang)
                        {
                            // The width is measured again against the run's current text; merged
                            // and hanging characters keep a width of 0.
                            if (!bOne && !hang)
                            {
                                chWidth = font.StringWidthF(currentBlock.text_ + c) - currentBlock.width_;
                            }
                            if (currentBlock.start_ == -1)
                            {
                                currentBlock.start_ = i;
                            }
                            // length_ spans from start_ to this index, plus one more when a second
                            // merged character will be skipped.
                            currentBlock.length_ = i - currentBlock.start_ + 1;
                            if (bTwo)
                            {
                                currentBlock.length_ += 1;
                            }
                            // Merged characters are not appended here; they reappear when text_ is
                            // cut from str by start_ and length_ at the end.
                            if (!bOne)
                            {
                                currentBlock.text_ += c;
                            }
                            currentBlock.width_ += chWidth;
                            lineWidth += chWidth;
                            if (textWidth_ < lineWidth)
                            {
                                textWidth_ = lineWidth;
                            }
                        }
                        // 半角文字をスキップ
                        if (bTwo)
                        {
                            i += 1;
                        }
                    }
                    // The last line has no closing line feed, so its runs are positioned here in
                    // the same way, and only its height is added, without line space.
                    if (lineStart < vec.Size())
                    {
                        if (horz == ANCHOR_HCENTER)
                        {
                            if (this.width_ == -1)
                            {
                                x -= lineWidth / 2;
                            }
                            else
                            {
                                x = x + (this.width_ - x) / 2 - lineWidth / 2;
                            }
                        }
                        if (horz == ANCHOR_RIGHT)
                        {
                            if (this.width_ == -1)
                            {
                                x -= lineWidth;
                            }
                            else
                            {
                                x = this.width_ - lineWidth;
                            }
                        }
                        for (int j = lineStart; j < vec.Size(); j++)
                        {
                            TextBlock tb = (TextBlock)vec.ElementAt(j);
                            tb.x_ = x;
                            // フォントサイズと行高さの差の 1/2 を乗せる
                            tb.y_ = y + (lineHeight - tb.font_.GetHeight()) / 2;
                            x += tb.width_;
                        }
                        y += lineHeight;
                    }

                    // y now holds the total text height, and vertical anchoring turns it into a
                    // shift. Centering 60 px of text in a 100 px box gives 20, and bottom
                    // alignment gives 40. Without a height, the text is centered on the origin or
                    // ends at it.
                    if (vert == ANCHOR_VCENTER)
                    {
                        if (this.height_ == -1)
                        {
                            y = -y / 2;
                        }
                        else
                        {
                            y = (this.height_ - y) / 2;
                        }
                    }
                    else if (vert == ANCHOR_BOTTOM)
                    {
                        if (this.height_ == -1)
                        {
                            y = -y;
                        }
                        else
                        {
                            y = this.height_ - y;
                        }
                    }
                    else
                    {
                        y = 0;
                    }

                    // Text taller than the box falls back to the top instead of rising above it.
                    if (this.height_ != -1 && y < 0)
                        y = 0;
                    textBlocks_ = new TextBlock[vec.Size()];
                    for (int i = 0; i < textBlocks_.Length; i++)
                    {
                        textBlocks_[i] = (TextBlock)vec.ElementAt(i);
                        textBlocks_[i].y_ += y;
                        if (textBlocks_[i].start_ != -1)
                        {
                            // Recopies each run's text from str, so merged characters skipped
                            // while measuring are included.
                            textBlocks_[i].text_ = str.Substring(textBlocks_[i].start_, textBlocks_[i].length_);
                        }
                    }
                }
                finally
                {
                    Font.LT_DISABLE_TEXTLAYOUT = false;
                    if (needFontSizeAdjust)
                    {
                        Font.PopLocalizeSetting();
                        this.font_ = backup;
                    }
                    if (!localizeFontEnable_)
                    {
                        Font.PopLocalizeSetting();
                    }
                    Graphics.PopAutoTextLayout();
                    if (width_ != -1)
                    {
                        for (int i = 0; i < textBlocks_.Length; i++)
                        {
                            // overArea_ makes Draw clip to the box. It is recomputed on every
                            // layout. An unbounded height never overflows.
                            if (textBlocks_ [i].x_ + textBlocks_ [i].width_ > width_
                                || (height_ != -1 && textBlocks_ [i].y_ + textBlocks_ [i].font_.GetHeight () > height_)) {
								overArea_ = true;
								break;
							}
                        }
                    }
                }
            }
            finally
            {
                Profiler.EndSample();
            }
        }

        /// <summary>
        /// Gets 高さを取得します.
        /// </summary>
        /// <returns>The height.</returns>
        public int GetHeight()
        {
            // Bottom of the lowest non-empty run, rounded with +0.9: 40.2 gives 41 and 40.05 gives
            // 40. Runs with empty text, such as pictographs, do not count.
            float height = 0;
            for (int i = 0; i < textBlocks_.Length; i++)
            {
                TextBlock tb = textBlocks_[i];
                if ((tb.text_.Length != 0) && (tb.y_ + tb.font_.GetHeight() > height))
                {
                    height = tb.y_ + tb.font_.GetHeight();
                }
            }
            return (int)(height + 0.9f);
        }

        /// <summary>
        /// Gets 次に表示する文字までの高さを取得します.
        /// </summary>
        /// <returns>The next height.</returns>
        public int GetNextHeight()
        {
            // Works out the reveal position as Frame would, without storing it, then returns the
            // bottom of the runs it reaches. Runs are walked while revealed characters remain and
            // each subtracts its text length, so the run where the count runs out still counts.
            long bt = beginTime_;
            if (bt == 0)
            {
                bt = JSystem.CurrentTimeMillis() - 50;
            }
            long tmp = (JSystem.CurrentTimeMillis() - bt) * speed_ / 50;
            if (tmp < 0)
            {
                tmp = 0;
            }
            if (tmp > length_ * 1000)
            {
                tmp = length_ * 1000;
            }
            int height = 0;
            int tmp2 = (int)(tmp / 1000);
            for (int i = 0; i < textBlocks_.Length; i++)
            {
                if (tmp2 <= 0)
                {
                    break;
                }
                TextBlock tb = textBlocks_[i];
                tmp2 -= tb.text_.Length;
                if ((tb.text_.Length != 0) && (tb.y_ + tb.font_.GetHeight() > height))
                {
                    height = (int)(tb.y_ + tb.font_.GetHeight());
                }
            }
            return height;
        }

        public void Draw(Graphics g, float dx, float dy)
        {
            Draw(g, dx, dy, 0);
        }

        /// <summary>
        /// Draws the revealed runs at (dx, dy), shifted up by scrollV, culling against a box that
        /// starts at dy with height height_. It re-lays out first if the graphics scale changed
        /// since the last layout, clips to the box when overArea_ is set, and advances draw_ for
        /// pictograph animation.
        /// </summary>
        public void Draw(Graphics g, float dx, float dy, int scrollV)
        {
            // セリフ終了時に横伸びするのを抑える
            {
                bool doPop = false;
                if (g.CheckLocalMatrix())
                {
                    // Maps one character cell through the current matrix; transH is the vertical
                    // stretch relative to the horizontal. When the matrix stretches x more than y,
                    // x is squeezed by that ratio: a 2:1 stretch gives 0.5, and the text ends up
                    // drawn 1:1.
                    RectangleF rect = g.GetTransRectGUI(0, 0, font_.GetWidth(), font_.GetHeight());
                    float transW = rect.Width() / font_.GetWidth();
                    float transH = rect.Height() / font_.GetHeight() / transW;
                    if (transH < 1.0f)
                    {
                        doPop = true;
                        g.PushMatrix(Matrix.ScaleTemporary(transH, 1.0f, 0, 0));
                    }
                }
                g.BeginLocalCoordination(ref dx, ref dy);
                try
                {
                    Graphics.PushAutoTextLayout(false);
                    // Layout depends on scaleRatio_ through AdjustFontSize, so a scale change
                    // rebuilds the runs before drawing.
                    if (g.GetScale() != scaleRatio_)
                    {
                        SetGraphicsScale(g.GetScale());
                        _makeTextBlocks();
                    }
                    Font.PushLocalizeSetting(false);
                    int boxH = 0;
                    // 日本でない場合IMG4のウィンドウサイズでは2行高さが足りない場合がある、2pixel足して補填
                    if (!Language.Japanese() && 0 < this.height_)
                    {
                        boxH = 2;
                    }
                    if (renderRectVisible_ && this.width_ != -1 && this.height_ != -1)
                    {
                        g.SetColor(0, 255, 0);
                        g.DrawRect2(dx - 2, dy - 2, this.width_ + 4, this.height_ + 4);
                    }
                    // Debug check, drawn as a double red frame when auto-scaling left the first
                    // run's font smaller than textCheckSize_.
                    if (textCheckSize_ != 0 && autoScale_ && width_ != -1 && height_ != -1)
                    {
                        int size = textCheckSize_;
                        if (size == -1)
                        {
                            size = this.font_.GetHeight();
                        }
                        int renderSize = this.GetRenderingFontSize();
                        if (renderSize != -1 && renderSize != font_.GetHeight() && renderSize < size)
                        {
                            g.SetColor(255, 0, 0);
                            g.DrawRect2(dx - 2, dy - 2, this.width_ + 4, this.height_ + 4);
                            g.DrawRect2(dx - 3, dy - 3, this.width_ + 6, this.height_ + 6);
                        }
                    }
                    if (overArea_)
                    {
                        // The extra boxH widens only the clip, not the layout or the culling.
                        // An unbounded height clips only the sides, as the text may stand above
                        // dy when anchored to the middle or the bottom.
                        if (height_ == -1)
                        {
                            g.ClipRect(dx, int.MinValue, width_, uint.MaxValue, true);
                        }
                        else
                        {
                            g.ClipRect(dx, dy, width_, height_ + boxH, true);
                        }
                    }
                    // Each run takes its share of the revealed units, and the loop stops once they
                    // run out.
                    int len = pos_ / 1000;
                    for (int i = 0; i < textBlocks_.Length; i++)
                    {
                        if (len <= 0)
                        {
                            break;
                        }
                        // Runs are drawn from dy - scrollV but culled against the unscrolled box
                        // at dy.
                        len -= textBlocks_[i].Draw(g, dx, dy - scrollV, dy, height_, len);
                    }
                }
                finally
                {
                    Font.PopLocalizeSetting();
                    g.EndLocalCoordination();
                    if (doPop)
                    {
                        g.PopMatrix();
                    }
                    Graphics.PopAutoTextLayout();
                }
                // Matches the ClipRect pushed above, which was pushed only when overArea_ was set.
                if (overArea_)
                {
                    g.PopClip();
                }
                if (draw_ < int.MaxValue)
                {
                    draw_++;
                }
                return;
            }
        }

        /// <summary>
        /// Advances the reveal from wall-clock time: pos_ = elapsed ms * speed_ / 50, capped at
        /// length_ * 1000. The first call backdates the start by 50 ms, so at speed 1000 one unit
        /// shows at once and another follows every 50 ms, while speed 500 takes 100 ms per unit. It
        /// also steps each blink counter by one.
        /// </summary>
        public void Frame()
        {
            if (this.beginTime_ == 0)
            {
                this.beginTime_ = JSystem.CurrentTimeMillis() - 50;
            }
            long tmp = (JSystem.CurrentTimeMillis() - this.beginTime_) * this.speed_ / 50;
            if (tmp < 0)
            {
                tmp = 0;
            }
            if (tmp > (this.length_ * 1000))
            {
                tmp = (this.length_ * 1000);
            }
            this.pos_ = (int)tmp;
            for (int i = 0; i < textBlocks_.Length; i++)
            {
                if (textBlocks_[i].blink_ > 0)
                {
                    textBlocks_[i].blinkCnt_ = (textBlocks_[i].blinkCnt_ + 1) % (textBlocks_[i].blink_ * 2);
                }
            }
            // frame_ counts only while the application's common frame update flag is set, and
            // stops at int.MaxValue.
            if (IApplication.commonFramesUpdate_ && frame_ < int.MaxValue)
            {
                this.frame_++;
            }
        }

        /// <summary>
        /// Restarts the reveal; the next Frame starts timing again.
        /// </summary>
        public void Reset()
        {
            this.pos_ = 0;
            this.beginTime_ = 0;
        }

        /// <summary>
        /// Outside Japanese the rate is raised by half: 1000 becomes 1500, about one unit every 33
        /// ms.
        /// </summary>
        public void SetSpeed(int speed)
        {
            this.speed_ = speed;
            if (!Language.Japanese())
            {
                this.speed_ = this.speed_ * 3 / 2;
            }
        }

        public int GetSpeed()
        {
            return this.speed_;
        }

        public void SetColor(int color)
        {
            this.color_ = color;
        }

        public int GetColor()
        {
            return this.color_;
        }

        /// <summary>
        /// Clearing adjustFontSize_ lets the next SetText apply its one-time rescale to the new
        /// size; the layout itself changes only at that next SetText.
        /// </summary>
        public void SetFontSize(int size)
        {
            this.adjustFontSize_ = false;
            this.font_.SetSize(size);
        }

        public void SetFont(Font font)
        {
            this.adjustFontSize_ = false;
            this.font_ = new Font(font);
        }

        public Font GetFont()
        {
            return this.font_;
        }

        public void SetAnchor(int anchor)
        {
            this.anchor_ = anchor;
        }

        public int GetAnchor()
        {
            return anchor_;
        }

        public void Flush()
        {
            this.pos_ = length_ * 1000;
            // Backdates beginTime_ so the next Frame() already yields pos_ == length_ * 1000.
            // Frame() computes elapsed * speed_ / 50, so the elapsed time needed is length_ * 1000
            // * 50 / speed_, rounded up. For example, 10 characters at speed 1000 give 500 ms.
            this.beginTime_ = JSystem.CurrentTimeMillis() - (((length_ * 1000) * 1000L + speed_ * 20 - 1) / speed_ / 20);
        }

        /// <summary>
        /// Ended when pos_ is -1 or has reached length_ * 1000, so empty text counts as ended at
        /// once.
        /// </summary>
        public bool IsEnd()
        {
            return this.pos_ == -1 || !(this.pos_ < length_ * 1000);
        }

        /// <summary>
        /// Takes effect at the next SetText; -1 in either direction means unbounded.
        /// </summary>
        public void SetSize(float w, float h)
        {
            this.width_ = w;
            this.height_ = h;
        }

        public void SetLineSpace(int lineSpace)
        {
            this.lineSpace_ = lineSpace;
        }

        public void SetTextFormat(bool enable)
        {
            format_ = enable;
        }

        /// <summary>
        /// Disposes each run and the font. Since font_ is left null, the layout cannot be drawn or
        /// laid out again.
        /// </summary>
        public void Dispose()
        {
            for (int i = textBlocks_.Length - 1; i >= 0; i--)
            {
                textBlocks_[i].Dispose();
                textBlocks_[i] = null;
            }
            font_.Dispose();
            font_ = null;
            text_ = "";
        }

        /// <summary>
        /// Unbounded in both directions, so the text is never wrapped or clipped.
        /// </summary>
        static public void Draw(Graphics g, String text, float x, float y, int color, int anchor = 0)
        {
            TextLayout.Draw(null, g, text, x, y, -1, -1, color, Graphics.GetLineSpace(), anchor);
        }

        static public void Draw(TextFormat lf, Graphics g, String text, float x, float y, int color, int anchor = 0)
        {
            TextLayout.Draw(lf, g, text, x, y, -1, -1, color, Graphics.GetLineSpace(), anchor);
        }

        static public void Draw(Graphics g, String text, float x, float y, float w, float h, int color, int lineSpace, int anchor = 0)
        {
            TextLayout.Draw(null, g, text, x, y, w, h, color, lineSpace, anchor);
        }

        /// <summary>
        /// Draws text through a cached layout built for the current font, scale and box, and for
        /// non-Japanese text a TextFormat can override size, position and anchor. The graphics font
        /// obtained into fontBuf2_ is resized for the draw and restored at the end. The two resize
        /// branches cannot both run, so backFontSize holds the caller's size.
        /// </summary>
        static public void Draw(TextFormat lf, Graphics g, String text, float x, float y, float w, float h, int color, int lineSpace, int anchor = 0)
        {
            Profiler.BeginSample("TextLayout");
            try
            {
                Font font = g.GetFont(fontBuf2_);
                float scale = g.GetScale();
                if (anchor == 0)
                {
                    anchor = ANCHOR_TOP | ANCHOR_LEFT;
                }

                int backFontSize = -1;
                if (!Language.Japanese() && lf != null)
                {
                    if (lf.GetFont() != -1 && lf.GetFont() != font.GetSize())
                    {
                        backFontSize = font.GetSize();
                        font.SetSize(lf.GetFont());
                    }
                    // Position comes from the TextFormat and is truncated after a 0.01 nudge
                    // against float error.
                    x = (int)(lf.GetX(x) + 0.01f);
                    y = (int)(lf.GetY(y) + 0.01f);
                    anchor = lf.GetAnchor(anchor);
                }
                bool doCorrect = (lf == null || lf.GetFont() == -1) && font.IsNeedLocalizeScale();
                if (doCorrect)
                {
                    backFontSize = font.GetSize();
                    int oldHeight = font.GetHeight();
                    font.SetSize(font.GetLocalizeScale());
                    if ((anchor & (ANCHOR_VCENTER | ANCHOR_BOTTOM)) == 0)
                    { //上寄せ配置なら高さ調整
                        // Top-aligned text is moved down by half the size change so it stays
                        // centered on its old line: going from 24 px to 20 px moves it 2 px down.
                        y += (float)(oldHeight - font.GetHeight()) / 2;
                    }
                    Font.LockLocalizeSetting();
                }
                // Middle and bottom anchors turn off the font scale offset for this draw and turn
                // it back on afterwards.
                if ((anchor & (ANCHOR_VCENTER | ANCHOR_BOTTOM)) != 0)
                {
                    g.fontScaleOffsetEnable_ = false;
                }
                if (text == null)
                {
                    text = "";
                }
                text = Replace(text);
                int hashCode = text.GetHashCode();
                // The cache key covers the text and each layout input, so a change in any of them
                // builds another layout.
                Cache cache = SearchCache(text, hashCode, w, h, color, lineSpace, anchor, font.GetSize(), scale);
                if (cache == null)
                {
                    TextLayout lay = new TextLayout(true);
                    lay.SetGraphicsScale(scale);
                    lay.SetSize(w, h);
                    lay.SetColor(color);
                    lay.SetLineSpace(lineSpace);
                    lay.SetAnchor(anchor);
                    // A line space of 0 or less makes a single-line layout, which auto-scales by
                    // width instead of by height.
                    lay.multiLine_ = (lineSpace > 0);
                    lay.SetFontSize(font.GetSize());
                    lay.SetText(text, hashCode);
                    // Flush reveals the whole text, so it draws at once without any Frame calls.
                    lay.Flush();
                    cache = AddCache(text, hashCode, w, h, color, lineSpace, anchor, font.GetSize(), scale, lay);
                }
                cache.Layout.Draw(g, x, y);
                if ((anchor & (ANCHOR_VCENTER | ANCHOR_BOTTOM)) != 0)
                {
                    g.fontScaleOffsetEnable_ = true;
                }
                if (doCorrect)
                {
                    Font.UnlockLocalizeSetting();
                }
                if (backFontSize != -1)
                {
                    font.SetSize(backFontSize);
                }
            }
            finally
            {
                Profiler.EndSample();
            }
        }

        /// <summary>
        /// Truncates after a 0.01 nudge: 12.995 gives 13 and 12.9 gives 12.
        /// </summary>
        internal static int StringWidth(Font font, String text)
        {
            return (int)(StringWidthF(null, font, text) + 0.01f);
        }

        internal static int StringWidth(TextFormat lf, Font font, String text)
        {
            return (int)(StringWidthF(lf, font, text) + 0.01f);
        }

        internal static float StringWidthF(Font font, String text)
        {
            return StringWidthF(null, font, text);
        }

        /// <summary>
        /// Measures by laying out the text as a single line in a 1000 px box at scale 100 and
        /// reading its widest line, cached like drawn text. Tags act as they do when drawing, so
        /// the width includes pictographs and size changes but not the characters of recognized
        /// tags. Text wider than 1000 px is shrunk by auto-scaling, so its measured width stops
        /// near 1000.
        /// </summary>
        internal static float StringWidthF(TextFormat lf, Font font, String text)
        {
            int backFontSize = -1;
            if (!Language.Japanese() && lf != null
                    && lf.GetFont() != -1 && lf.GetFont() != font.GetSize())
            {
                backFontSize = font.GetSize();
                font.SetSize(lf.GetFont());
            }
            bool doCorrect = (lf == null || lf.GetFont() == -1) && font.IsNeedLocalizeScale();
            if (doCorrect)
            {
                backFontSize = font.GetSize();
                font.SetSize(font.GetLocalizeScale());
                Font.LockLocalizeSetting();
            }

            int anchor = ANCHOR_TOP | ANCHOR_LEFT;
            int width = 1000; // 改行してほしくないので多め
            int height = font.GetHeight();
            int color = Graphics.GetColorOfRGB(0, 0, 0);

            if (text == null)
            {
                text = "";
            }
            text = Replace(text);
            int hashCode = text.GetHashCode();
            Cache cache = SearchCache(text, hashCode, width, height, Graphics.GetColorOfRGB(0, 0, 0), 0, anchor, font.GetSize(), 100.0f);
            if (cache == null)
            {
                TextLayout lay = new TextLayout(true);
                lay.SetGraphicsScale(100.0f);
                lay.SetSize(width, height);
                lay.SetColor(color);
                lay.SetLineSpace(0);
                lay.SetAnchor(anchor);
                lay.multiLine_ = false;
                lay.SetFontSize(font.GetSize());
                lay.SetText(text, hashCode);
                lay.Flush();
                cache = AddCache(text, hashCode, width, height, Graphics.GetColorOfRGB(0, 0, 0), 0, anchor, font.GetSize(), 100.0f, lay);
            }
            float w = cache.Layout.GetTextWidthF();
            if (doCorrect)
            {
                Font.UnlockLocalizeSetting();
            }
            if (backFontSize != -1)
            {
                font.SetSize(backFontSize);
            }
            return w;
        }

        /// <summary>
        /// Linear scan that compares hash and length before the full string, then each layout
        /// input. A hit stamps LastAccess with the current frame count so AddCache keeps that
        /// entry.
        /// </summary>
        private static Cache SearchCache(String text, int hashCode, float width, float height, int color, int lineSpace, int anchor, int font, float scaleRatio)
        {
            for (int i = 0; i < cache_.Length; i++)
            {
                Cache cache = cache_[i];
                if (!cache.IsEmpty
                    && cache.HashCode == hashCode
                    && cache.Text.Length == text.Length
                    && cache.Text.Equals(text)
                    && cache.Width == width
                    && cache.Height == height
                    && cache.Color == color
                    && cache.LineSpace == lineSpace
                    && cache.Anchor == anchor
                    && cache.Font == font
                    && cache.ScaleRatio == scaleRatio)
                {
                    cache.LastAccess = IApplication.GetCurrentApp().GetTotalFrames();
                    return cache;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the first empty slot, or else the slot least recently used before the previous
        /// frame. Starting selected at the current frame - 1 excludes entries used this frame or
        /// the last: at frame 100 an entry stamped 98 can be evicted, but one stamped 99 or 100
        /// cannot. If no slot qualifies, the array grows by one, so layouts drawn every frame are
        /// not evicted while in use.
        /// </summary>
        private static Cache AddCache(String text, int hashCode, float width, float height, int color, int lineSpace, int anchor, int font, float scaleRatio, TextLayout lay)
        {
            int cmpFrames = IApplication.GetCurrentApp().GetTotalFrames();
            int selected = cmpFrames - 1; // 更新が無いため、絶対に選択されないようにしておく
            int selectedIndex = -1;
            for (int i = 0; i < cache_.Length; i++)
            {
                Cache cache = cache_[i];
                if (cache.IsEmpty)
                {
                    selectedIndex = i;
                    break;
                }
                if (cache.LastAccess < selected)
                {
                    selected = cache.LastAccess;
                    selectedIndex = i;
                }
            }
            if (selectedIndex == -1)
            {
                Cache[] tmp = new Cache[cache_.Length + 1];
                Array.Copy(cache_, tmp, cache_.Length);
                cache_ = tmp;
                selectedIndex = cache_.Length - 1;
                cache_[selectedIndex] = new Cache();
            }
            // The evicted layout is disposed before its slot is reused.
            if (!cache_[selectedIndex].IsEmpty)
            {
                cache_[selectedIndex].Dispose();
            }
            cache_[selectedIndex].Set(text, hashCode, width, height, color, lineSpace, anchor, font, scaleRatio);
            cache_[selectedIndex].Layout = lay;
            cache_[selectedIndex].LastAccess = cmpFrames;
            return cache_[selectedIndex];
        }

        /// <summary>
        /// One cache slot: the key fields that SearchCache compares, the frame of last use, and the
        /// layout. A null Layout marks the slot as empty.
        /// </summary>
        class Cache
        {
            public void Set(String text, int hashCode, float width, float height, int color, int lineSpace, int anchor, int font, float scaleRatio)
            {
                this.Text = text;
                this.HashCode = hashCode;
                this.Width = width;
                this.Height = height;
                this.Color = color;
                this.LineSpace = lineSpace;
                this.Anchor = anchor;
                this.Font = font;
                this.ScaleRatio = scaleRatio;
            }

            /// <summary>
            /// Empties the slot. The key fields stay, but IsEmpty makes SearchCache skip it.
            /// </summary>
            public void Dispose()
            {
                if (Layout != null)
                {
                    Layout.Dispose();
                }
                Layout = null;
            }

            public bool IsEmpty
            {
                get
                {
                    return Layout == null;
                }
            }

            public String Text;
            public int HashCode;
            public float Width;
            public float Height;
            public int Color;
            public int LineSpace;
            public int Anchor;
            public int Font;
            public float ScaleRatio;
            public int LastAccess;
            public TextLayout Layout;
        }

        /// <summary>
        /// Rounds with +0.9, as GetHeight does.
        /// </summary>
        public int GetTextWidth()
        {
            return (int)(textWidth_ + 0.9f);
        }

        public float GetTextWidthF()
        {
            return textWidth_;
        }

        public void SetGraphicsScale(float scaleRatio)
        {
            scaleRatio_ = scaleRatio;
        }

        /// <summary>
        /// Height of the first run's font, which reflects any auto-scale shrink; -1 before any text
        /// is laid out.
        /// </summary>
        public int GetRenderingFontSize()
        {
            if (textBlocks_.Length != 0)
            {
                return textBlocks_[0].font_.GetHeight();
            }
            return -1;
        }

        public int GetRenderingWidth()
        {
            return (int)width_;
        }

        public int GetRenderingHeight()
        {
            return (int)height_;
        }

        public float GetRenderingWidthF()
        {
            return width_;
        }

        public float GetRenderingHeightF()
        {
            return height_;
        }

        /// <summary>
        /// Has effect only when cfg.DEBUG is set; the default -1 compares against the layout's own
        /// font height.
        /// </summary>
        public void SetTextCheckSize(int size = -1)
        {
			if (cfg.DEBUG) {
				textCheckSize_ = size;
			}
        }

        public static void SetRenderRectVisible(bool visible)
        {
            renderRectVisible_ = visible;
            return;
        }

        public static bool GetRenderRectVisible()
        {
            return renderRectVisible_;
        }

        /// <summary>
        /// Registers or updates the sprite set drawn for &lt;pic=key&gt;, with wait raised to at
        /// least 1. An existing entry is changed in place and its transform reset to a new matrix,
        /// so layouts already using the key draw the new settings. Widths reserved by earlier
        /// layouts stay until those layouts are laid out again.
        /// </summary>
        public static Pictograph AddPictograph(String key, Seb seb, int frame = -1, int wait = 1, int x = 0, int y = 0, int margin = 0)
        {
            if (wait < 1)
            {
                wait = 1;
            }
            Pictograph pictograph = GetPictograph(key);
            if (pictograph != null)
            {
                pictograph.Seb = seb;
                pictograph.Frame = frame;
                pictograph.Wait = wait;
                pictograph.X = x;
                pictograph.Y = y;
                pictograph.Margin = margin;
                pictograph.Transform = new Matrix();
            }
            else
            {
                pictograph = new Pictograph(key, seb, frame, wait, x, y, margin);
                pictographList_ [key] = pictograph;
            }
            return pictograph;
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public static Pictograph GetPictograph(String key)
        {
            Pictograph pic;
            pictographList_.TryGetValue(key, out pic);
            return pic;
        }

        public static void RemovePictograph(String key)
        {
            pictographList_.Remove(key);
        }

        public static void ClearPictographs()
        {
            pictographList_.Clear();
        }

        public static void SetPictographVisible(bool visible)
        {
            pictographVisible_ = visible;
        }

        public static bool IsPictographVisible()
        {
            return pictographVisible_;
        }

        public void SetLocalizeFontEnable(bool enable)
        {
            localizeFontEnable_ = enable;
        }

        /// <summary>
        /// Strips the opening and closing forms of the listed tags whose values use letters,
        /// digits, '-', '+' and ','; any other text in angle brackets stays.
        /// </summary>
        public static String RemoveTag(String text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "</?(co|si|st|bl|po|pic|bo|br)(=[a-zA-Z0-9\\-\\+,]+)?>", "");
        }

        public static String RemovePositionTag(String text)
        {
            // Strips <po=...> with letters and digits as its value, and </po>.
            return System.Text.RegularExpressions.Regex.Replace(text, "<(po=[a-zA-Z0-9]+|/po)>", "");
        }

        public static String RemoveColorTag(String text)
        {
            // Strips <co=...> with letters, digits and commas as its value, and </co>.
            return System.Text.RegularExpressions.Regex.Replace(text, "<(co=[a-zA-Z0-9,]+|/co)>", "");
        }

        /// <summary>
        /// Uses the first run's font, which reflects auto-scaling and any size tag set before that
        /// run.
        /// </summary>
        public int GetLineHeight()
        {
            // 文字が無いときはフォントの高さ
            if (textBlocks_.Length == 0)
            {
                return font_.GetHeight();
            }
            else
            {
                return textBlocks_[0].font_.GetHeight();
            }
        }

        public int GetLineSpace()
        {
            return lineSpace_;
        }

        /// <summary>
        /// Distance between line tops; a 24 px line with space 4 gives 28.
        /// </summary>
        public int GetLineStep()
        {
            return GetLineHeight() + GetLineSpace();
        }

        /// <summary>
        /// Every later Replace, and with it each SetText, static Draw and width measurement,
        /// substitutes to for from. Setting the same from again overwrites the earlier entry.
        /// </summary>
        public static void SetReplaceWord(String from, String to)
        {
            replaceTable_[from] = to;
        }

        /// <summary>
        /// Applies StringUtil.Replace with args first, then each table entry in dictionary order,
        /// so one entry's output can be rewritten by a later entry.
        /// </summary>
        public static String Replace(String text, String args=null)
        {
            text = StringUtil.Replace(text, args);
            foreach (KeyValuePair<string, string> pair in replaceTable_)
            {
                text = StringUtil.Replace(text, pair.Key, pair.Value);
            }
            return text;
        }
    }
}
