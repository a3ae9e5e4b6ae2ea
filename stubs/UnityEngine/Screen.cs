// Stand-in for the engine's Screen and Resolution: display state that the start program or a test sets.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int refreshRate = 60;
		public static bool fullScreen = false;
		public static bool showCursor = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = refreshRate }; }
		}

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { currentResolution }; }
		}

		public static void SetResolution( int width, int height, bool fullscreen )
		{
			SetResolution( width, height, fullscreen, 0 );
		}

		/// <summary>
		/// Takes effect at once here; the engine applies a resolution change only when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution( int width, int height, bool fullscreen, int preferredRefreshRate )
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			if ( preferredRefreshRate > 0 )
				refreshRate = preferredRefreshRate;
		}
	}
}
