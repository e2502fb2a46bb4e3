using System;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The game's art. Balloon takes seb[3] as its frame.
	/// </summary>
	public class ResourceManager
	{
		public Seb[] seb;
		public Image[] img;
	}
}
