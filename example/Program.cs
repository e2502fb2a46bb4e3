// The game's part, with placeholder art: lays out and reveals text, draws balloons in and outside
// the GUI pass, and keeps strings in TextTable. Every draw comes out as a Graphics text line.
using System;
using System.IO;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using java.io;

namespace bririlin.unity.ui.example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// The first argument, when given, replaces the balloon text, and the second replaces
			// the layout text.
			string balloonText = (args.Length > 0) ? args[0] : "Hello, <co=ff0000>world</co>!";
			string layoutText = (args.Length > 1) ? args[1] : "Press <btn=1,0> to <co=0,128,255>jump</co> over the <pic=star> star.";
			
			ResourceManager res = new ResourceManager();
			// Sprite field [1] indexes this array: 0 is the balloon sheet and 1 is the star.
			res.img = new Image[] { new Image("balloon", 24, 32), new Image("star", 12, 12) };
			int[][][] balloonFrames = new int[10][][];
			// Frame i cuts its slice at source x i % 3 * 8 and y i / 3 * 8, so frame 4 reads from
			// 8,8 and frame 9 reads from 0,24.
			for (int i = 0; i < 10; i++) {
				// Nine 8x8 slices, then an 8x8 tail.
				balloonFrames[i] = new int[][] { Sprite(0, i % 3 * 8, i / 3 * 8, 8, 8) };
			}
			Seb star = new Seb(res, new int[][][] { new int[][] { Sprite(1, 0, 0, 12, 12) } });
			// The balloon frames must sit at index 3 for Balloon to find them. Slots 1 and 2 are
			// left null.
			res.seb = new Seb[] { star, null, null, new Seb(res, balloonFrames) };
			// This must be made before any drawing, because it becomes the current app that
			// Graphics.GetScale reads.
			IApplication app = new IApplication(res);
			TextLayout.AddPictograph("star", star, 0);
			Graphics gui = new Graphics(Console.Out, true);
			
			Console.WriteLine("# text layout");
			TextLayout layout = new TextLayout();
			layout.SetSize(160, 40);
			layout.SetSpeed(20000);
			layout.SetText(layoutText);
			layout.Frame();
			layout.Draw(gui, 10, 10);
			TextLayout.Draw(gui, "<co=00ff00>One-off</co> text", 10, 60, Graphics.GetColorOfRGB(0, 0, 0));
			// Advancing the frame count between passes lets TextLayout's cache age its layouts.
			app.Update();
			
			Console.WriteLine("# balloon in the GUI pass");
			new Balloon(balloonText).Draw(gui, 100, 120);
			app.Update();
			
			Console.WriteLine("# balloon outside the GUI pass, then the render queue");
			Graphics offscreen = new Graphics(Console.Out, false);
			// render_ must be set before the balloon draws, because a non-GUI Graphics queues
			// balloons there to wait for OnGUI.
			offscreen.render_ = new RenderQueue();
			offscreen.offscreen_ = new Image("screen", 320, 240);
			new Balloon(balloonText, Balloon.COLOR_RED).Draw(offscreen, 100, 200);
			app.Update();
			offscreen.render_.OnGUI(gui);
			
			Console.WriteLine("# text table");
			TextTable.SetTag("example");
			int yes = TextTable.Regist("Yes");
			int no = TextTable.Regist("No");
			MemoryStream saved = new MemoryStream();
			TextTable.Serialize(new OutputStream(saved));
			// A new stream made over ToArray starts at position 0, whereas saved is left at its
			// end after writing.
			TextTable.Deserialize(new InputStream(new MemoryStream(saved.ToArray())));
			Console.WriteLine(yes + " " + TextTable.Get(yes));
			Console.WriteLine(no + " " + TextTable.Get(no));
		}
		
		/// <summary>
		/// Offsets [6] [7] and blend [10] [11] are zero, so every sprite draws at its frame's
		/// origin.
		/// </summary>
		private static int[] Sprite(int image, int sx, int sy, int width, int height)
		{
			return new int[] { 0, image, sx, sy, width, height, 0, 0, 0, 0, 0, 0 };
		}
	}
}
