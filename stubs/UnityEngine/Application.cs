// Stand-in for the engine's Application: platform, paths, settings, the log callback and the quit request.
using System.IO;

namespace UnityEngine
{
	public delegate void LogCallback( string condition, string stackTrace, LogType type );

	public static class Application
	{
		// No case of the game's platform switches takes LinuxPlayer, so RuntimeData/ is looked for beside the working folder.
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string dataPath = Directory.GetCurrentDirectory();
		public static string persistentDataPath = Directory.GetCurrentDirectory();
		public static bool isEditor = false;
		public static bool isPlaying = true;
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

		public static bool QuitRequested;
		public static string LastOpenedURL;
		public static string LastScreenshotFilename;

		private static LogCallback logCallback;

		public static void RegisterLogCallback( LogCallback handler )
		{
			logCallback = handler;
		}

		internal static void CallLogCallback( string condition, string stackTrace, LogType type )
		{
			LogCallback handler = logCallback;
			if ( handler != null )
				handler( condition, stackTrace, type );
		}

		public static void Quit()
		{
			QuitRequested = true;
		}

		public static void OpenURL( string url )
		{
			LastOpenedURL = url;
		}

		// Nothing is drawn, so there is no picture to save; the request is only recorded.
		public static void CaptureScreenshot( string filename )
		{
			LastScreenshotFilename = filename;
		}
	}
}
