using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The running game. The game makes it, and its loop calls Update once a frame.
	/// </summary>
	public class IApplication
	{
		/// <summary>
		/// Whether TextLayout.Frame counts its own frames.
		/// </summary>
		public static bool commonFramesUpdate_ = true;
		
		private static IApplication currentApp_ = null;
		
		/// <summary>
		/// The scale ratio, in percent.
		/// </summary>
		public int scaleRatio_ = 100;
		
		private ResourceManager resource_;
		private int totalFrames_ = 0;
		
		public IApplication(ResourceManager resource)
		{
			resource_ = resource;
			currentApp_ = this;
		}
		
		/// <summary>
		/// The app made last.
		/// </summary>
		public static IApplication GetCurrentApp()
		{
			return currentApp_;
		}
		
		public ResourceManager GetResource()
		{
			return resource_;
		}
		
		public int GetScaleRatio()
		{
			return scaleRatio_;
		}
		
		/// <summary>
		/// The frames so far. TextLayout's layout cache evicts by it.
		/// </summary>
		public int GetTotalFrames()
		{
			return totalFrames_;
		}
		
		/// <summary>
		/// Advances the frame count. The game's loop calls it once a frame.
		/// </summary>
		public void Update()
		{
			totalFrames_++;
		}
	}
}
