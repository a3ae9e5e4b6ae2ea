// Stand-in for the engine's Debug: writes a line to the console and hands it to the registered log callback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log( object message ) { Write( message, LogType.Log ); }
		public static void LogWarning( object message ) { Write( message, LogType.Warning ); }
		public static void LogError( object message ) { Write( message, LogType.Error ); }

		private static void Write( object message, LogType type )
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine( type == LogType.Log ? text : type + ": " + text );
			string stackTrace = type == LogType.Log ? "" : new System.Diagnostics.StackTrace( 2, true ).ToString();
			Application.CallLogCallback( text, stackTrace, type );
		}
	}
}
