// Stand-in for the button library that draws a controller button for <btn=kind,color>: it draws a
// plain square centred on x, y, marked with the kind.
using System;
using bririlin.unity.graphics;

namespace R.Library
{
	public static class Kairolib
	{
		private const int BUTTON_SIZE = 48;
		
		public static void DrawButtons(Graphics g, int x, int y, int kind, int color, bool flag)
		{
			g.DrawRect2(x - BUTTON_SIZE / 2, y - BUTTON_SIZE / 2, BUTTON_SIZE, BUTTON_SIZE);
			g.DrawString(kind.ToString(), x - BUTTON_SIZE / 2, y - BUTTON_SIZE / 2);
		}
	}
}
