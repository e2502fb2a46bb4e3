using System;
using System.Collections.Generic;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// What is drawn outside the GUI pass waits here until the game's loop calls OnGUI in its GUI
	/// pass.
	/// </summary>
	public class RenderQueue
	{
		private List<Image.BalloonRenderTask> balloonTasks_ = new List<Image.BalloonRenderTask>();
		
		public void AddBalloonRenderTask(Image.BalloonRenderTask task)
		{
			balloonTasks_.Add(task);
		}
		
		/// <summary>
		/// Draws each queued balloon through g, a GUI Graphics, at its task's x, y, then empties
		/// the queue.
		/// </summary>
		public void OnGUI(Graphics g)
		{
			foreach (Image.BalloonRenderTask task in balloonTasks_) {
				task.Balloon.Draw(g, task.X, task.Y);
			}
			balloonTasks_.Clear();
		}
	}
}
