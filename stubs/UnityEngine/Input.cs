// Stand-in for the engine's Input: key, mouse and axis state that the start program or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
		public static readonly List<KeyCode> KeysDownThisFrame = new List<KeyCode>();
		public static readonly List<KeyCode> KeysUpThisFrame = new List<KeyCode>();
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static string[] JoystickNames = new string[0];

		public static Vector3 mousePosition;
		public static string inputString = "";

		public static bool anyKey { get { return KeysHeld.Count > 0; } }
		public static bool anyKeyDown { get { return KeysDownThisFrame.Count > 0; } }

		public static bool GetKey( KeyCode key ) { return KeysHeld.Contains( key ); }
		public static bool GetKeyDown( KeyCode key ) { return KeysDownThisFrame.Contains( key ); }
		public static bool GetKeyUp( KeyCode key ) { return KeysUpThisFrame.Contains( key ); }

		public static bool GetMouseButton( int button ) { return GetKey( KeyCode.Mouse0 + button ); }
		public static bool GetMouseButtonDown( int button ) { return GetKeyDown( KeyCode.Mouse0 + button ); }
		public static bool GetMouseButtonUp( int button ) { return GetKeyUp( KeyCode.Mouse0 + button ); }

		public static float GetAxis( string axisName )
		{
			float value;
			// An axis that was never set reads 0 in this stub, unlike Unity, which throws an
			// ArgumentException for an axis name missing from its input settings.
			return Axes.TryGetValue( axisName, out value ) ? value : 0f;
		}

		public static string[] GetJoystickNames() { return JoystickNames; }

		public static void PressKey( KeyCode key )
		{
			if ( KeysHeld.Add( key ) )
				KeysDownThisFrame.Add( key );
		}

		public static void ReleaseKey( KeyCode key )
		{
			if ( KeysHeld.Remove( key ) )
				KeysUpThisFrame.Add( key );
		}

		public static void PressMouseButton( int button ) { PressKey( KeyCode.Mouse0 + button ); }
		public static void ReleaseMouseButton( int button ) { ReleaseKey( KeyCode.Mouse0 + button ); }

		/// <summary>y counts up from the bottom of the screen, as in the engine.</summary>
		public static void SetMousePosition( float x, float y ) { mousePosition = new Vector3( x, y, 0f ); }

		public static void TypeText( string text ) { inputString += text; }

		public static void SetAxis( string axisName, float value ) { Axes[axisName] = value; }

		/// <summary>Called by the frame loop after each frame: "this frame" presses, releases and typed text are spent.</summary>
		public static void EndFrame()
		{
			KeysDownThisFrame.Clear();
			KeysUpThisFrame.Clear();
			inputString = "";
		}

		public static void Reset()
		{
			KeysHeld.Clear();
			EndFrame();
			Axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
