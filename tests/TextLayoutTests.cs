/*
 * Checks TextLayout's tag parsing, wrapping, anchoring, auto scaling, reveal speed, blinking,
 * clipping, cache and pictographs by comparing the lines it logs on the TestGame's GUI Graphics.
 * Layout sets font size, box, anchor and text in that order and then Flushes, so every character
 * is shown without Frame calls, and Draw returns the lines of one draw only. At font size 12 a
 * character is 6 wide and lines step 14 apart. Tests needing Japanese rules make a ja-JP TestGame,
 * which sets the UI culture and clears the shared cache and pictographs.
 */
using System;
using bririlin.unity.graphics;
using Xunit;

namespace bririlin.unity.ui.Tests
{
	public class TextLayoutTests
	{
		/// <summary>
		/// Anchor bits, combined with |; LEFT | TOP is the default in Layout.
		/// </summary>
		private const int LEFT = 1, HCENTER = 2, RIGHT = 4, TOP = 16, VCENTER = 32, BOTTOM = 64;
		
		private TestGame game = new TestGame();
		
		/// <summary>
		/// A width or height of -1 leaves that side of the box open.
		/// </summary>
		private static TextLayout Layout(string text, float width = -1, float height = -1, int anchor = LEFT | TOP, int fontSize = 12)
		{
			TextLayout layout = new TextLayout(false);
			layout.SetFontSize(fontSize);
			layout.SetSize(width, height);
			layout.SetAnchor(anchor);
			layout.SetText(text);
			layout.Flush();
			return layout;
		}
		
		/// <summary>
		/// scrollV moves the text up inside the box; see the overflow test.
		/// </summary>
		private string[] Draw(TextLayout layout, float x = 0, float y = 0, int scrollV = 0)
		{
			layout.Draw(game.G, x, y, scrollV);
			return game.Drawn();
		}
		
		[Fact]
		public void TagsStyleEachBlockAndTheTallestFontSetsTheLine()
		{
			// Each tag starts a block: co with hex or r,g,b, si for size, st for style, bo for a
			// border drawn with DrawStringBold.
			TextLayout layout = Layout("<co=ff0000>R</co><co=255,128,0>O</co>K<si=24>L</si>S<st=1>T</st><bo=00ff00>B</bo>");
			
			Assert.Equal(new[] {
				"DrawString 0,6 6x12 color=ffff0000 size=12 \"R\"",
				"DrawString 6,6 6x12 color=ffff8000 size=12 \"O\"",
				"DrawString 12,6 6x12 color=ff000000 size=12 \"K\"",
				"DrawString 18,0 12x24 color=ff000000 size=24 \"L\"",
				"DrawString 30,6 6x12 color=ff000000 size=12 \"S\"",
				"DrawString 36,6 6x12 color=ff000000 size=12 \"T\"",
				"DrawStringBold 42,6 6x12 color=ff000000 size=12 border=ff00ff00 \"B\"",
			}, Draw(layout));
			// Block 5 is T inside st=1, and block 6, B, is back to style 0.
			Assert.Equal(1, layout.textBlocks_[5].font_.GetStyle());
			Assert.Equal(0, layout.textBlocks_[6].font_.GetStyle());
			// Height comes from the tall L, while the line height stays at the base 12; width is 6
			// × 6 + 12 = 48.
			Assert.Equal(24, layout.GetHeight());
			Assert.Equal(48, layout.GetTextWidth());
			Assert.Equal(12, layout.GetLineHeight());
			Assert.Equal(12 + Graphics.GetLineSpace(), layout.GetLineStep());
		}
		
		[Fact]
		public void WrapsByWordOutsideJapaneseAndByCharacterInJapanese()
		{
			// "aaa bbb " is 48 wide, and adding "ccc" would make 66 past 60, so "ccc" wraps and
			// the space stays on line one.
			Assert.Equal(new[] {
				"DrawString 0,0 48x12 color=ff000000 size=12 \"aaa bbb \"",
				"DrawString 0,14 18x12 color=ff000000 size=12 \"ccc\"",
			}, Draw(Layout("aaa bbb ccc", 60)));
			// A first word wider than the box falls back to wrapping by character.
			Assert.Equal(new[] {
				"DrawString 0,0 60x12 color=ff000000 size=12 \"aaaaaaaaaa\"",
				"DrawString 0,14 24x12 color=ff000000 size=12 \"aa b\"",
				"DrawString 0,28 6x12 color=ff000000 size=12 \"b\"",
			}, Draw(Layout("aaaaaaaaaaaa b<br>b", 60)));
			
			game = new TestGame("ja-JP");
			// Under ja-JP the same text breaks by character: ten characters fill 60.
			Assert.Equal(new[] {
				"DrawString 0,0 60x12 color=ff000000 size=12 \"aaa bbb cc\"",
				"DrawString 0,14 6x12 color=ff000000 size=12 \"c\"",
			}, Draw(Layout("aaa bbb ccc", 60)));
			// With the text format on, a stop at the edge hangs past it and is kept.
			TextLayout layout = new TextLayout(false);
			layout.SetSize(24, -1);
			layout.SetTextFormat(true);
			layout.SetText("\u3042\u3044\u3002\u3046");
			layout.Flush();
			// Two 12-wide characters fill 24; the ideographic full stop stays on line one, which
			// becomes 36 wide.
			Assert.Equal(new[] {
				"DrawString 0,0 36x12 color=ff000000 size=12 \"\u3042\u3044\u3002\"",
				"DrawString 0,14 12x12 color=ff000000 size=12 \"\u3046\"",
			}, Draw(layout));
		}
		
		[Fact]
		public void AnchorsPlaceTheLinesInTheBox()
		{
			// Two lines need 12 + 14 = 26 of the 40 height, so centring puts them at y 7 and 21; x
			// is (60 - 48) / 2 = 6 and (60 - 18) / 2 = 21.
			Assert.Equal(new[] {
				"DrawString 6,7 48x12 color=ff000000 size=12 \"aaa bbb \"",
				"DrawString 21,21 18x12 color=ff000000 size=12 \"ccc\"",
			}, Draw(Layout("aaa bbb ccc", 60, 40, HCENTER | VCENTER)));
			// Right and bottom: x 60 - 48 = 12 and 60 - 18 = 42, y 40 - 26 = 14 and 28.
			Assert.Equal(new[] {
				"DrawString 12,14 48x12 color=ff000000 size=12 \"aaa bbb \"",
				"DrawString 42,28 18x12 color=ff000000 size=12 \"ccc\"",
			}, Draw(Layout("aaa bbb ccc", 60, 40, RIGHT | BOTTOM)));
			// A <po=> tag overrides the anchor and starts again at the box origin.
			Assert.Equal(new[] {
				"DrawString 54,28 6x12 color=ff000000 size=12 \"c\"",
			}, Draw(Layout("<po=rb>c", 60, 40)));
		}
		
		[Fact]
		public void AutoScaleShrinksTheFontUntilTheTextFits()
		{
			TextLayout layout = new TextLayout();
			layout.SetSize(60, 20);
			layout.SetFontSize(12);
			layout.SetText("aaa bbb ccc ddd");
			// At 12 the text needs two lines, 26 high; at 10 it still needs 22; at 9 it takes 9 +
			// 2 + 9 = 20 and fits the 20 height.
			Assert.Equal(9, layout.GetRenderingFontSize());
			Assert.Equal(20, layout.GetHeight());
			// GetHeight is the box height, and GetFont keeps the base font at 12.
			Assert.Equal(12, layout.GetFont().GetHeight());
			
			// With no line space, one-off text is one line that shrinks to the width.
			TextLayout.Draw(game.G, "abcdefghij", 0, 0, 30, 12, Graphics.GetColorOfRGB(0, 0, 0), 0);
			// Ten characters fit 30 only at size 6, 3 wide each.
			Assert.Equal(new[] { "DrawString 0,0 30x6 color=ff000000 size=6 \"abcdefghij\"" }, game.Drawn());
			
			game = new TestGame("ja-JP");
			layout = new TextLayout();
			layout.SetSize(60, 20);
			layout.SetText("aaa bbb ccc ddd");
			// Under ja-JP the same box keeps the font at 12.
			Assert.Equal(12, layout.GetRenderingFontSize());
		}
		
		[Fact]
		public void CombiningMarksStayWithTheirBaseChar()
		{
			TextLayout layout = Layout("\u304b\u3099\u304b\u3099", 12);
			// The voiced mark takes no width and stays with its kana, so each 12-wide line holds a
			// full pair.
			Assert.Equal(new[] {
				"DrawString 0,0 12x12 color=ff000000 size=12 \"\u304b\u3099\"",
				"DrawString 0,14 12x12 color=ff000000 size=12 \"\u304b\u3099\"",
			}, Draw(layout));
			Assert.Equal(12, layout.GetTextWidth());
		}
		
		[Fact]
		public void FrameRevealsAtTheSpeedAndFlushRevealsEverything()
		{
			TextLayout layout = new TextLayout(false);
			// 2004 reveals 2 characters in the first Frame's 50 ms, and a 3rd only after 75 ms.
			layout.SetSpeed(1336);
			// Here the set 1336 comes back as 1.5 times that, 2004.
			Assert.Equal(2004, layout.GetSpeed());
			layout.SetText("ab\ncd");
			// Before any Frame the next height is one line, 12.
			Assert.Equal(12, layout.GetNextHeight());
			layout.Frame();
			Assert.False(layout.IsEnd());
			Assert.Equal(new[] { "DrawString 10,10 12x12 color=ff000000 size=12 \"ab\"" }, Draw(layout, 10, 10));
			
			layout.Flush();
			layout.Frame();
			Assert.True(layout.IsEnd());
			// After Flush both lines show: 12 + 14 = 26.
			Assert.Equal(26, layout.GetNextHeight());
			Assert.Equal(2, Draw(layout, 10, 10).Length);
			
			// Reset hides the text again and clears the end state.
			layout.Reset();
			Assert.False(layout.IsEnd());
			Assert.Empty(Draw(layout, 10, 10));
			
			game = new TestGame("ja-JP");
			layout.SetSpeed(2000);
			// Under ja-JP the speed is kept as given.
			Assert.Equal(2000, layout.GetSpeed());
		}
		
		[Fact]
		public void BlinkingBlocksHideInTheirOffPhase()
		{
			// With bl=2 the block shows and hides for two Frame calls each.
			TextLayout layout = Layout("a<bl=2>b</bl>");
			Assert.Equal(2, Draw(layout).Length);
			layout.Frame();
			layout.Frame();
			Assert.Equal(new[] { "DrawString 0,0 6x12 color=ff000000 size=12 \"a\"" }, Draw(layout));
			layout.Frame();
			layout.Frame();
			Assert.Equal(2, Draw(layout).Length);
		}
		
		[Fact]
		public void TextThatOverflowsTheBoxIsClippedAndScrolled()
		{
			TextLayout layout = Layout("a\nb\nc", 40, 20);
			// Three lines need 12 + 14 + 14 = 40, over the 20 height; two lines need 26, which a
			// 26 height holds, and with no height nothing overflows.
			Assert.True(layout.overArea_);
			Assert.False(Layout("a\nb", 40, 26).overArea_);
			Assert.False(Layout("a\nb\nc", 40).overArea_);
			// Too narrow, with no height: clipped at the sides only, also above the origin.
			Assert.Equal(new[] {
				"DrawString 10,-16 6x12 color=ff000000 size=12 \"a\"",
				"DrawString 10,-2 6x12 color=ff000000 size=12 \"b\"",
			}, Draw(Layout("ab", 5, -1, LEFT | BOTTOM), 10, 10));
			TextLayout.SetRenderRectVisible(true);
			try {
				// The render rect is the 40x20 box widened by 2 on each side; "c" at y 38 lies
				// past the box bottom at 30 and is not drawn.
				Assert.Equal(new[] {
					"DrawRect 8,8 44x24 color=ff00ff00 size=12",
					"DrawString 10,10 6x12 color=ff000000 size=12 \"a\"",
					"DrawString 10,24 6x12 color=ff000000 size=12 \"b\"",
				}, Draw(layout, 10, 10));
			} finally {
				TextLayout.SetRenderRectVisible(false);
			}
			// Scrolled by 12, "a" ends where the box begins: not culled, but clipped.
			Assert.Equal(new[] {
				"DrawString 10,12 6x12 color=ff000000 size=12 \"b\"",
				"DrawString 10,26 6x12 color=ff000000 size=12 \"c\"",
			}, Draw(layout, 10, 10, 12));
		}
		
		[Fact]
		public void StaticDrawReusesCachedLayoutsAndEvictsTheUnusedFirst()
		{
			// A layout keeps the icon width it was laid out with, which shows whether it was reused.
			TextLayout.AddPictograph("k", game.Icon(TestGame.Sprite(1, 0, 0, 10, 10)), 0);
			// A size of 1 still keeps both A and B within one update, as both reuse the 10 layout
			// after the icon grows.
			TextLayout.SetCacheSize(1);
			Func<string, string> draw = text => {
				TextLayout.Draw(game.G, "<pic=k>" + text, 0, 0, Graphics.GetColorOfRGB(0, 0, 0));
				return game.Drawn()[1];
			};
			draw("A");
			draw("B");
			TextLayout.AddPictograph("k", game.Icon(TestGame.Sprite(1, 0, 0, 30, 10)), 0);
			Assert.StartsWith("DrawString 10,0", draw("A"));
			Assert.StartsWith("DrawString 10,0", draw("B"));
			
			// After two updates B is drawn again and C is added, so A, unused since, is the entry
			// evicted: it is laid out anew with the 30-wide icon, while B keeps its old layout.
			game.App.Update();
			game.App.Update();
			draw("B");
			draw("C");
			Assert.StartsWith("DrawString 30,0", draw("A"));
			Assert.StartsWith("DrawString 10,0", draw("B"));
			TextLayout.ClearCache();
			// Clearing the cache makes B pick up the 30-wide icon too.
			Assert.StartsWith("DrawString 30,0", draw("B"));
		}
		
		[Fact]
		public void StaticDrawAppliesTheFormatOutsideJapanese()
		{
			TextFormat format = new TextFormat(24, 5, 6, RIGHT);
			TextLayout.Draw(format, game.G, "Fmt", 100, 100, Graphics.GetColorOfRGB(0, 0, 0));
			TextLayout.Draw(game.G, "Fmt", 100, 100, Graphics.GetColorOfRGB(0, 0, 0));
			// At 24 "Fmt" is 36 wide; ending it at 100 puts it at 64, and the result 69, 106 is
			// that point shifted by 5 and 6. The plain draw uses size 12 at the point itself.
			Assert.Equal(new[] {
				"DrawString 69,106 36x24 color=ff000000 size=24 \"Fmt\"",
				"DrawString 100,100 18x12 color=ff000000 size=12 \"Fmt\"",
			}, game.Drawn());
			
			game = new TestGame("ja-JP");
			TextLayout.Draw(format, game.G, "Fmt", 100, 100, Graphics.GetColorOfRGB(0, 0, 0));
			// Under ja-JP the format is not applied.
			Assert.Equal(new[] { "DrawString 100,100 18x12 color=ff000000 size=12 \"Fmt\"" }, game.Drawn());
		}
		
		[Fact]
		public void PictographsAreAddedUpdatedAndRemoved()
		{
			Seb icon = game.Icon(TestGame.Sprite(1, 0, 0, 10, 10));
			Pictograph pic = TextLayout.AddPictograph("p", icon, 0, 0);
			// A wait of 0 is stored as 1.
			Assert.Equal(1, pic.Wait);
			pic.Transform = Matrix.ScaleTemporary(2, 2, 0, 0);
			// Adding the same key again returns the same object with its values replaced and its
			// Transform back to identity.
			Assert.Same(pic, TextLayout.AddPictograph("p", icon, 0, 3, 1, 2, 4));
			Assert.Equal(new[] { 0, 3, 1, 2, 4 }, new[] { pic.Frame, pic.Wait, pic.X, pic.Y, pic.Margin });
			Assert.True(pic.Transform.IsIdentity());
			Assert.Same(pic, TextLayout.GetPictograph("p"));
			
			TextLayout.RemovePictograph("p");
			Assert.Null(TextLayout.GetPictograph("p"));
			// An unknown key takes no room and draws nothing, but counts as one character.
			TextLayout layout = Layout("<pic=p>a");
			Assert.Equal(new[] { "DrawString 0,0 6x12 color=ff000000 size=12 \"a\"" }, Draw(layout));
			TextLayout.AddPictograph("q", icon);
			// ClearPictographs removes every key.
			TextLayout.ClearPictographs();
			Assert.Null(TextLayout.GetPictograph("q"));
		}
		
		[Fact]
		public void PicTagTakesTheIconsRoomAndDrawsItScaledByTheFont()
		{
			TextLayout.AddPictograph("i", game.Icon(TestGame.Sprite(1, 0, 0, 10, 10, 2, 0)), 0, 1, 0, 0, 1);
			TextLayout layout = Layout("a<pic=i>b<pic=i,0,1,2,3>c", fontSize: 24);
			// Width: (offset 2 + 10 + margin 1) * 24 / 12 = 26, and 30 with the tag's x of 2.
			Assert.Equal(new[] {
				"DrawString 0,0 12x24 color=ff000000 size=24 \"a\"",
				"DrawScaledImage 16,0 20x20 color=ff000000 size=12 icon from 0,0 10x10",
				"DrawString 38,0 12x24 color=ff000000 size=24 \"b\"",
				"DrawScaledImage 56,3 20x20 color=ff000000 size=12 icon from 0,0 10x10",
				"DrawString 80,0 12x24 color=ff000000 size=24 \"c\"",
			}, Draw(layout));
			
			TextLayout.SetPictographVisible(false);
			try {
				// Hidden icons keep their room: 12 + 26 + 12 + 30 + 12 = 92.
				Assert.Equal(new[] { "\"a\"", "\"b\"", "\"c\"" }, Array.ConvertAll(Draw(layout), line => line.Substring(line.LastIndexOf(' ') + 1)));
				Assert.Equal(92, layout.GetTextWidth());
			} finally {
				TextLayout.SetPictographVisible(true);
			}
		}
		
		[Fact]
		public void IconSpritesPushTheirBlendAndInfinityAnimatesByDrawCount()
		{
			int alpha200 = unchecked((int)0xc8000000);
			TextLayout.AddPictograph("i", game.Icon(TestGame.Sprite(1, 0, 0, 12, 12),
				TestGame.Sprite(1, 12, 0, 12, 12, 0, 0, 1, alpha200),
				TestGame.Sprite(1, 24, 0, 12, 12, 0, 0, 3, alpha200)));
			// ∞ loops through the frames, and 2 keeps each frame for two draws.
			TextLayout layout = Layout("<pic=i,∞,2>");
			string[] frames = new string[6];
			for (int i = 0; i < frames.Length; i++) {
				frames[i] = Draw(layout)[0];
			}
			Assert.Equal("DrawScaledImage 0,0 12x12 color=ff000000 size=12 icon from 0,0 12x12", frames[0]);
			// Frame 0 shows for two draws, then frame 1 at draw 2 and frame 2 at draw 4.
			Assert.Equal(frames[0], frames[1]);
			Assert.Equal("DrawScaledImage 0,0 12x12 color=ff000000 size=12 mode=1,200,55 icon from 12,0 12x12", frames[2]);
			Assert.Equal("DrawScaledImage 0,0 12x12 color=ff000000 size=12 mode=2,200,255 icon from 24,0 12x12", frames[4]);
			
			// Under a ratio render mode the sprite's alpha is scaled down by the source ratio.
			game.G.PushRenderMode(0, 128, 255);
			// 200 × 128 / 255 is about 100, and 155 is 255 - 100.
			Assert.Contains("mode=1,100,155", Draw(Layout("<pic=i,1>"))[0]);
			game.G.PopRenderMode();
			// A frame past the last is drawn as the last, as it is laid out.
			Assert.Contains("icon from 24,0", Draw(Layout("<pic=i,9>"))[0]);
		}
		
		[Fact]
		public void ButtonTakesASquareAndIsDrawnThroughTheButtonLibrary()
		{
			TextLayout layout = Layout("a<btn=3,1>b", fontSize: 24);
			// Room 24 + 2; the library draws a 48 square at a quarter size, centred on the room.
			Assert.Equal(new[] {
				"DrawString 0,0 12x24 color=ff000000 size=24 \"a\"",
				"DrawRect 19,6 12x12 color=ff000000 size=12",
				"DrawString 19,6 1.5x3 color=ff000000 size=12 \"3\"",
				"DrawString 38,0 12x24 color=ff000000 size=24 \"b\"",
			}, Draw(layout));
			// Drawn at (10, 10) and scrolled by 4, the square moves by (10, 6).
			Assert.Equal("DrawRect 29,12 12x12 color=ff000000 size=12", Draw(layout, 10, 10, 4)[1]);
		}
		
		[Fact]
		public void TagHelpersAndReplaceWords()
		{
			// RemoveTag strips co, si, po, pic and br but keeps b and btn.
			Assert.Equal("abc<b><btn=1>", TextLayout.RemoveTag("<co=ff0000>a</co><si=20>b</si><po=r><pic=k,1>c<br><b><btn=1>"));
			// RemovePositionTag takes away po tags only, and RemoveColorTag co tags only.
			Assert.Equal("a<co=ff0000>b", TextLayout.RemovePositionTag("<po=rb>a</po><co=ff0000>b"));
			Assert.Equal("a<po=r>b", TextLayout.RemoveColorTag("<co=1,2,3>a</co><po=r>b"));
			
			TextLayout.SetReplaceWord("{hero}", "Ann");
			// Replace words go first, then each item of the comma list fills its numbered slot.
			Assert.Equal("Ann has 3 of 4", TextLayout.Replace("{hero} has {0} of {1}", "3,4"));
			// Without args, numbered slots stay as they are.
			Assert.Equal("Ann has {0}", TextLayout.Replace("{hero} has {0}"));
			// An empty item fills its slot with nothing.
			Assert.Equal("x,,z", TextLayout.Replace("{0},{1},{2}", "x,,z"));
			TextLayout layout = Layout("{hero}");
			// The layout text has the replace words applied.
			Assert.Equal("Ann", layout.GetText());
		}
		
		[Fact]
		public void DrawString2DrawsColourTagsThroughTheLayoutWhileAutoLayoutIsOn()
		{
			game.G.SetColor(unchecked((int)0xff123456));
			game.G.DrawString2("x<co=ff0000>y</co>", 1, 2);
			// With auto layout on, the tagged string is split into blocks: x in the set colour, y
			// in red.
			Assert.Equal(new[] {
				"DrawString 1,2 6x12 color=ff123456 size=12 \"x\"",
				"DrawString 7,2 6x12 color=ffff0000 size=12 \"y\"",
			}, game.Drawn());
			Graphics.PushAutoTextLayout(false);
			game.G.DrawString2("x<co=ff0000>y</co>", 1, 2);
			Graphics.PopAutoTextLayout();
			// With it off, the tags are drawn as text: 18 characters, 108 wide.
			Assert.Equal(new[] { "DrawString 1,2 108x12 color=ffff0000 size=12 \"x<co=ff0000>y</co>\"" }, game.Drawn());
		}
	}
}
