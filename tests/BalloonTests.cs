/*
 * Exercises Balloon by drawing it onto the TestGame's recording Graphics and comparing the logged
 * lines, which give each frame slice, icon and text string with its position, size, colour and
 * font size. xUnit makes a new instance for every test, so each test gets its own TestGame, with
 * an empty log, a cleared layout cache and no pictographs. The Draw helper drains the log after
 * every draw, so an assertion sees only that draw's lines. Tests that use a non-GUI Graphics see
 * nothing in the log until the queued copy is replayed by RenderQueue.OnGUI on the GUI Graphics.
 */
using System;
using System.IO;
using System.Linq;
using bririlin.unity.graphics;
using Xunit;

namespace bririlin.unity.ui.Tests
{
	public class BalloonTests
	{
		private TestGame game = new TestGame();
		
		/// <summary>
		/// Draws at (100, 100) unless told otherwise, then returns and clears what that one draw
		/// logged.
		/// </summary>
		private string[] Draw(Balloon balloon, float x = 100, float y = 100)
		{
			balloon.Draw(game.G, x, y);
			return game.Drawn();
		}
		
		/// <summary>
		/// With tail and shadow off, a draw logs only the frame slices and one text line, which
		/// keeps line counts small.
		/// </summary>
		private static Balloon Plain(string text)
		{
			Balloon balloon = new Balloon(text);
			balloon.SetTail(false);
			balloon.SetShadow(false);
			return balloon;
		}
		
		[Fact]
		public void DrawsTheFrameCentredAboveThePointWithShadowedText()
		{
			// "Hello" is 22 wide at size 9, so the top and bottom edges tile 18: 8, 8 and a cropped 2.
			Balloon balloon = new Balloon("Hello", Balloon.COLOR_RED);
			// Expected order: the top row (corner, two 8-wide edge tiles, a 2-wide tile cut from
			// the same edge slice, corner), the bottom row built the same way from the slices at y
			// 16, the tail slice at y 24, then the text twice in grey at 0.5 and 0.25 below its
			// place, and last the red text at y 86.
			Assert.Equal(new[] {
				"DrawImage 82,82 8x8 color=ff000000 size=9 frame from 0,0 8x8",
				"DrawImage 90,82 8x8 color=ff000000 size=9 frame from 8,0 8x8",
				"DrawImage 98,82 8x8 color=ff000000 size=9 frame from 8,0 8x8",
				"DrawImage 106,82 2x8 color=ff000000 size=9 frame from 8,0 2x8",
				"DrawImage 108,82 8x8 color=ff000000 size=9 frame from 16,0 8x8",
				"DrawImage 82,90 8x8 color=ff000000 size=9 frame from 0,16 8x8",
				"DrawImage 90,90 8x8 color=ff000000 size=9 frame from 8,16 8x8",
				"DrawImage 98,90 8x8 color=ff000000 size=9 frame from 8,16 8x8",
				"DrawImage 106,90 2x8 color=ff000000 size=9 frame from 8,16 2x8",
				"DrawImage 108,90 8x8 color=ff000000 size=9 frame from 16,16 8x8",
				"DrawImage 95,94 8x8 color=ff000000 size=9 frame from 0,24 8x8",
				"DrawString 88,86.5 22.5x9 color=ffacacac size=9 \"Hello\"",
				"DrawString 88,86.25 22.5x9 color=ffacacac size=9 \"Hello\"",
				"DrawString 88,86 22.5x9 color=ffff3838 size=9 \"Hello\"",
			}, Draw(balloon));
			
			// Without tail and shadow the 14 lines drop to 11: the tail slice and both grey copies
			// go.
			balloon.SetTail(false);
			balloon.SetShadow(false);
			string[] lines = Draw(balloon);
			Assert.Equal(11, lines.Length);
			Assert.DoesNotContain(lines, line => line.Contains("from 0,24"));
			// Frame is 2 after two draws, so every Draw call adds one.
			Assert.Equal(2, balloon.Frame);
		}
		
		[Fact]
		public void ColourTaggedTextGoesThroughTheLayoutAndItsShadowLosesTagsAndIcons()
		{
			TextLayout.AddPictograph("k", game.Icon(TestGame.Sprite(1, 0, 0, 12, 12)), 0);
			// The text has two colour blocks and an icon scaled from 12 to the font size 9.
			string[] lines = Draw(new Balloon("Hi <co=ff0000>you</co><pic=k>"));
			// The shadow copies are a single plain "Hi you" with no icon, while the text itself is
			// split into blocks: "Hi " in the default colour at 81, "you" in red at 81 + 13.5, and
			// the icon at 108 in the red it follows.
			Assert.Equal(new[] {
				"DrawString 81,86.5 27x9 color=ffacacac size=9 \"Hi you\"",
				"DrawString 81,86.25 27x9 color=ffacacac size=9 \"Hi you\"",
				"DrawString 81,86 13.5x9 color=ff0c45fb size=9 \"Hi \"",
				"DrawString 94.5,86 13.5x9 color=ffff0000 size=9 \"you\"",
				"DrawScaledImage 108,86 9x9 color=ffff0000 size=9 icon from 0,0 12x12",
			}, lines.Skip(lines.Length - 5));
			// Pictograph visibility is expected to be on again after a draw whose shadow left the
			// icon out.
			Assert.True(TextLayout.IsPictographVisible());
		}
		
		[Fact]
		public void WidthMaxShrinksTheFontOneStepAtATimeButNotBelowFive()
		{
			Balloon balloon = Plain("Hi there");
			balloon.WidthMax = 30;
			// Characters here are half the font size wide: at 8 the 8 characters make 32, still
			// over 30, and at 7 they make 28, so the font stops at 7.
			Assert.Contains("DrawString 85,87 28x7 color=ff0c45fb size=7 \"Hi there\"", Draw(balloon));
			// No size can meet a limit of 1, and the font stops at 5.
			balloon.WidthMax = 1;
			Assert.Contains("size=5 \"Hi there\"", Draw(balloon).Last());
		}
		
		[Fact]
		public void WithoutASebOnlyTheTextIsDrawn()
		{
			Balloon balloon = Plain("Hi");
			balloon.Seb = null;
			// Without frame art there are no slices, and the one text line sits at y 102, not the
			// y 86 seen under a frame.
			Assert.Equal(new[] { "DrawString 94.5,102 9x9 color=ff0c45fb size=9 \"Hi\"" }, Draw(balloon));
		}
		
		[Fact]
		public void SideIconsWidenTheBalloonAndSitBesideTheText()
		{
			// The icon's bounding rect is 11 wide at (1, 2), so each side takes 12.
			Seb icon = game.Icon(TestGame.Sprite(1, 0, 0, 11, 6, 1, 2));
			Balloon balloon = Plain("Hi");
			balloon.SetSpace(icon, 0, icon, 0, 3, 4);
			string[] lines = Draw(balloon);
			// With the icons the frame grows: its corner moves to (76, 75) and a middle row of 8x7
			// slices from y 8 appears.
			Assert.Equal("DrawImage 76,75 8x8 color=ff000000 size=9 frame from 0,0 8x8", lines[0]);
			Assert.Contains("DrawImage 76,83 8x7 color=ff000000 size=9 frame from 0,8 8x7", lines);
			// The icons are drawn in the text colour, one on each side: the left ends at 82.5 + 11
			// = 93.5, 1 before the text at 94.5, and the right starts at 104.5, 1 after the text
			// ends at 103.5.
			Assert.Equal(new[] {
				"DrawString 94.5,82 9x9 color=ff0c45fb size=9 \"Hi\"",
				"DrawImage 82.5,83.5 11x6 color=ff0c45fb size=9 icon from 0,0 11x6",
				"DrawImage 104.5,83.5 11x6 color=ff0c45fb size=9 icon from 0,0 11x6",
			}, lines.Skip(lines.Length - 3));
		}
		
		[Fact]
		public void SideCallbacksGetTheSideRectanglesAndEachSetSpaceClearsTheOthers()
		{
			Seb icon = game.Icon(TestGame.Sprite(1, 0, 0, 11, 6));
			Balloon balloon = Plain("Hi");
			balloon.SetSpace(icon, 0, icon, 0, 0, 0, (Graphics g, float y, RectangleF left, RectangleF right) => g.DrawRect2(left.left, y, left.Width(), left.Height()));
			// Two icons plus the one rectangle the callback drew.
			Assert.Equal(3, Draw(balloon).Count(line => line.Contains("icon") || line.StartsWith("DrawRect")));
			
			string seen = null;
			// Side widths 5 and 7 and no icons; this callback only records its arguments.
			balloon.SetSpace(5, 7, 0, 0, (Graphics g, float y, RectangleF left, RectangleF right, int frame) =>
				seen = string.Join(",", y, left.left, left.top, left.right, left.bottom, right.left, right.right, frame));
			string[] lines = Draw(balloon);
			// The left rectangle is 5 wide and the right 7, both 9 high like the font; the values
			// are offsets from the draw point (y -14 matches text at 86 drawn from 100), and frame
			// is 1, the count of the one earlier draw.
			Assert.Equal("-14,-11.5,-14,-6.5,-5,2.5,9.5,1", seen);
			Assert.DoesNotContain(lines, line => line.Contains("icon") || line.StartsWith("DrawRect"));
			// No icons or rectangles are drawn, and the frame still starts at (82, 82).
			Assert.Equal("DrawImage 82,82 8x8 color=ff0c45fb size=9 frame from 0,0 8x8", lines[0]);
			
			// A SetSpace with widths only drops the callback, so it is not called again.
			balloon.SetSpace(0, 0);
			seen = null;
			Draw(balloon);
			Assert.Null(seen);
		}
		
		[Fact]
		public void OutsideTheGuiPassAScaledCopyIsQueuedForTheGuiPass()
		{
			// false makes a non-GUI Graphics that writes to the same log.
			Graphics offscreen = new Graphics(game.Lines, false);
			offscreen.render_ = new RenderQueue();
			offscreen.offscreen_ = new Image("screen", 320, 240);
			offscreen.offscreen_.useDensity_ = 2;
			// A 2 by 3 scale, so the copy is drawn at the smaller factor.
			offscreen.PushMatrix(Matrix.ScaleTemporary(2, 3, 0, 0));
			Balloon balloon = Plain("Hi");
			balloon.Draw(offscreen, 50, 60);
			// Nothing is drawn yet, but the draw still counts in Frame, and the balloon's own
			// Scale stays 1.
			Assert.Empty(game.Drawn());
			Assert.Equal(1, balloon.Frame);
			Assert.Equal(1f, balloon.Scale);
			
			// Drawn at (100, 120) at the smaller scale, 2.
			offscreen.render_.OnGUI(game.G);
			string[] lines = game.Drawn();
			// Slices come out 16x16 and the text 18x18, twice their size at scale 2.
			Assert.Equal("DrawImage 176,204 16x16 color=ff000000 size=9 frame from 0,0 8x8", lines[0]);
			Assert.Equal("DrawString 189,212 18x18 color=ff0c45fb size=9 \"Hi\"", lines.Last());
			// One GUI pass empties the queue, so a second pass draws nothing.
			offscreen.render_.OnGUI(game.G);
			Assert.Empty(game.Drawn());
		}
		
		[Fact]
		public void AQueuedCopyIsClippedByTheGraphicsClipElseByTheImage()
		{
			Graphics offscreen = new Graphics(game.Lines, false);
			offscreen.render_ = new RenderQueue();
			// The offscreen image is only 95 wide.
			offscreen.offscreen_ = new Image("screen", 95, 240);
			Balloon balloon = Plain("Hello");
			offscreen.ClipRect(0, 0, 320, 240, false);
			balloon.Draw(offscreen, 100, 100);
			offscreen.PopClip();
			balloon.Draw(offscreen, 100, 100);
			offscreen.render_.OnGUI(game.G);
			string[] lines = game.Drawn();
			// The first copy, clipped by the 320x240 rect, gives all 11 lines; the second, clipped
			// only by the 95-wide image, gives 5.
			Assert.Equal(16, lines.Length);
			// The 5 kept lines are the slices starting left of 95 and the text at 88.
			Assert.Equal(new[] { "82,82", "90,82", "82,90", "90,90", "88,86" }, lines.Skip(11).Select(line => line.Split(' ')[1]));
			
			// Drawn straight on the GUI Graphics there is no queue and no image clip, so all 11
			// lines come back.
			Assert.Equal(11, Draw(balloon).Length);
		}
		
		[Fact]
		public void CopiesKeepEverySettingTheClipAndTheMasks()
		{
			Seb icon = game.Icon(TestGame.Sprite(1, 0, 0, 11, 6));
			Balloon balloon = new Balloon("Hi there", Balloon.COLOR_BLACK);
			balloon.SetShadow(true, Balloon.COLOR_BLUE);
			balloon.SetTail(false);
			balloon.SetSpace(icon, 0, null, 0, 2, 3);
			// WidthMax 40 takes the font from 12 down to 10, where the 8 characters are 40 wide.
			balloon.FontSize = 12;
			balloon.WidthMax = 40;
			balloon.Frame = 5;
			balloon.SetClip(0, 0, 110, 300);
			balloon.AddMask(0, 0, 85, 300);
			Balloon copy = new Balloon(balloon);
			Balloon init = new Balloon("other");
			init.Init(balloon);
			
			// Each draw starts from black so the three logs can match line for line.
			Func<Balloon, string[]> draw = b => {
				game.G.SetColor(0, 0, 0);
				return Draw(b);
			};
			string[] lines = draw(balloon);
			Assert.Contains("size=10", lines[0]);
			Assert.Equal(lines, draw(copy));
			Assert.Equal(lines, draw(init));
			// Frame 5 is carried into the copy and into Init, and one draw takes all three to 6.
			Assert.Equal(new[] { 6, 6, 6 }, new[] { balloon.Frame, copy.Frame, init.Frame });
		}
		
		[Fact]
		public void AClipOrAMaskOnOneSideTrimsTheBalloonAndAnOverlappingMaskSuppressesIt()
		{
			Balloon balloon = Plain("Hello");
			balloon.SetClip(0, 0, 95, 300);
			// A clip ending at x 95 leaves only the 5 lines that start inside it.
			Assert.Equal(5, Draw(balloon).Length);
			
			balloon = Plain("Hello");
			balloon.AddMask(98, 0, 100, 300);
			// A mask over the right side trims the same 5 lines as a clip at 95.
			Assert.Equal(new[] { "82,82", "90,82", "82,90", "90,90", "88,86" }, Draw(balloon).Select(line => line.Split(' ')[1]));
			
			balloon = Plain("Hello");
			balloon.AddMask(95, 85, 5, 5);
			// A mask inside the balloon stops the whole draw, though Frame still counts it.
			Assert.Empty(Draw(balloon));
			Assert.Equal(1, balloon.Frame);
			// A draw after that logs size 12, not the balloon's 9, so the stopped draw left no
			// font size behind.
			game.G.SetColor(0, 0, 0);
			game.G.DrawRect2(0, 0, 1, 1);
			Assert.Equal(new[] { "DrawRect 0,0 1x1 color=ff000000 size=12" }, game.Drawn());
		}
	}
}
