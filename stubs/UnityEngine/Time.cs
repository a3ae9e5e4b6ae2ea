// Stand-in for the engine's Time: the frame loop sets these from the clock each frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float realtimeSinceStartup;
		public static int frameCount;
	}
}
