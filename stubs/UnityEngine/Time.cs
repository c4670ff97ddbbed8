// Stand-in for Unity's UnityEngine.Time: a fixed step per frame (Player.FrameTime), scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;

		public static float deltaTime
		{
			get { return Player.FrameTime * timeScale; }
		}

		public static float unscaledDeltaTime
		{
			get { return Player.FrameTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)Player.unscaledTime; }
		}
	}
}
