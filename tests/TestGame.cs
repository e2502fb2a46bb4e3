using System;
using System.Globalization;
using System.IO;
using System.Linq;
using bririlin.unity.graphics;
using Xunit;

// The library keeps static state (the layout cache, icons, the current app), so tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bririlin.unity.ui.Tests
{
	/// <summary>
	/// The game's part for the tests: an app with placeholder art, and a GUI Graphics whose draw
	/// lines are kept. The balloon frame, seb[3], has nine 8x8 slices and an 8x8 tail.
	/// </summary>
	internal class TestGame
	{
		public IApplication App;
		public StringWriter Lines = new StringWriter();
		public Graphics G;
		
		public TestGame(string culture = "en-US")
		{
			CultureInfo.CurrentUICulture = new CultureInfo(culture);
			ResourceManager res = new ResourceManager();
			res.img = new Image[] { new Image("frame", 24, 32), new Image("icon", 64, 64) };
			int[][][] frames = new int[10][][];
			for (int i = 0; i < 10; i++) {
				frames[i] = new int[][] { Sprite(0, i % 3 * 8, i / 3 * 8, 8, 8) };
			}
			res.seb = new Seb[] { null, null, null, new Seb(res, frames) };
			App = new IApplication(res);
			G = new Graphics(Lines, true);
			TextLayout.ClearCache();
			TextLayout.ClearPictographs();
		}
		
		public static int[] Sprite(int image, int sx, int sy, int w, int h, int x = 0, int y = 0, int blend = 0, int extra = 0)
		{
			return new int[] { 0, image, sx, sy, w, h, x, y, 0, 0, blend, extra };
		}
		
		/// <summary>
		/// An icon Seb cutting from "icon", one sprite a frame.
		/// </summary>
		public Seb Icon(params int[][] sprites)
		{
			return new Seb(App.GetResource(), sprites.Select(s => new int[][] { s }).ToArray());
		}
		
		/// <summary>
		/// The draw lines so far, without the default render mode, and a fresh start.
		/// </summary>
		public string[] Drawn()
		{
			string[] lines = Lines.ToString().Replace(" mode=0,255,255", "").Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
			Lines.GetStringBuilder().Clear();
			return lines;
		}
	}
}
