// Stand-in for the engine's immediate-mode GUI, GUIUtility and TextEditor: draws nothing; a focused text field takes typed keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static GUISkin skin = new GUISkin();

		private static string nextControlName = "";
		private static string focusedControl = "";

		public static void DrawTexture( Rect position, Texture image )
		{
		}

		public static void SetNextControlName( string name )
		{
			nextControlName = name;
		}

		public static string GetNameOfFocusedControl()
		{
			return focusedControl;
		}

		public static void FocusControl( string name )
		{
			focusedControl = name;
		}

		public static string TextField( Rect position, string text )
		{
			return Edit( text );
		}

		public static string PasswordField( Rect position, string password, char maskChar )
		{
			return Edit( password );
		}

		/// <summary>When this field is the focused one, a key event deletes with Backspace or adds its typed character.</summary>
		private static string Edit( string text )
		{
			string controlName = nextControlName;
			nextControlName = "";
			Event e = Event.current;
			if ( controlName == "" || controlName != focusedControl || e == null || e.type != EventType.KeyDown )
				return text;
			if ( e.keyCode == KeyCode.Backspace )
			{
				if ( text.Length > 0 )
					text = text.Substring( 0, text.Length - 1 );
				e.Use();
			}
			else if ( e.character != '\0' && !char.IsControl( e.character ) )
			{
				text += e.character;
				e.Use();
			}
			return text;
		}
	}

	public static class GUIUtility
	{
		public static int keyboardControl;
		private static readonly Dictionary<int, object> stateObjects = new Dictionary<int, object>();

		public static object GetStateObject( Type type, int controlID )
		{
			object state;
			if ( !stateObjects.TryGetValue( controlID, out state ) || state.GetType() != type )
			{
				state = Activator.CreateInstance( type );
				stateObjects[controlID] = state;
			}
			return state;
		}
	}

	public class TextEditor
	{
		// The stand-in's text fields always edit at the end of their text.
		public void MoveTextEnd()
		{
		}
	}
}
