// Stand-in for the engine's Event and EventType: the GUI event that OnGUI is handling.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Lacks some engine event types, such as MouseDrag (3) and ScrollWheel (6), so drags and wheel
	/// turns make no event here.
	/// </summary>
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12,
		[Obsolete( "Use MouseDown instead." )] mouseDown = 0,
		[Obsolete( "Use MouseUp instead." )] mouseUp = 1,
		[Obsolete( "Use Used instead." )] used = 12,
	}

	/// <summary>mousePosition counts y down from the top of the screen; Input.mousePosition counts it up from the bottom.</summary>
	public class Event
	{
		public static Event current = ForFrame( EventType.Ignore );

		private EventType originalType;
		private EventType currentType;
		public int button;
		public KeyCode keyCode;
		public char character;
		public EventModifiers modifiers;
		public Vector2 mousePosition;

		public Event()
		{
			originalType = currentType = EventType.Ignore;
		}

		public Event( Event other )
		{
			originalType = other.originalType;
			currentType = other.currentType;
			button = other.button;
			keyCode = other.keyCode;
			character = other.character;
			modifiers = other.modifiers;
			mousePosition = other.mousePosition;
		}

		public EventType type
		{
			get { return currentType; }
			set { currentType = value; }
		}

		public EventType rawType { get { return originalType; } }

		public bool isMouse { get { return currentType == EventType.MouseDown || currentType == EventType.MouseUp || currentType == EventType.MouseMove; } }
		public bool isKey { get { return currentType == EventType.KeyDown || currentType == EventType.KeyUp; } }

		public void Use()
		{
			currentType = EventType.Used;
		}

		internal static Event ForFrame( EventType type )
		{
			Event e = new Event();
			e.originalType = e.currentType = type;
			e.button = current == null ? 0 : current.button;
			e.mousePosition = new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y );
			// Only Shift, Control, Alt and Command come from held keys; the engine also sets
			// CapsLock, Numeric and FunctionKey.
			foreach ( KeyCode key in Input.KeysHeld )
			{
				if ( key == KeyCode.LeftShift || key == KeyCode.RightShift )
					e.modifiers |= EventModifiers.Shift;
				else if ( key == KeyCode.LeftControl || key == KeyCode.RightControl )
					e.modifiers |= EventModifiers.Control;
				else if ( key == KeyCode.LeftAlt || key == KeyCode.RightAlt )
					e.modifiers |= EventModifiers.Alt;
				else if ( key == KeyCode.LeftCommand || key == KeyCode.RightCommand )
					e.modifiers |= EventModifiers.Command;
			}
			return e;
		}

		/// <summary>The events that this frame's input makes: key presses, typed characters, then mouse presses and releases.</summary>
		internal static List<Event> FromInput()
		{
			List<Event> events = new List<Event>();
			foreach ( KeyCode key in Input.KeysDownThisFrame )
				if ( key != KeyCode.None && key < KeyCode.Mouse0 )
				{
					Event e = ForFrame( EventType.KeyDown );
					e.keyCode = key;
					events.Add( e );
				}
			foreach ( char c in Input.inputString )
			{
				Event e = ForFrame( EventType.KeyDown );
				e.character = c;
				events.Add( e );
			}
			foreach ( KeyCode key in Input.KeysDownThisFrame )
				if ( key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 )
				{
					Event e = ForFrame( EventType.MouseDown );
					e.button = key - KeyCode.Mouse0;
					events.Add( e );
				}
			foreach ( KeyCode key in Input.KeysUpThisFrame )
				if ( key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 )
				{
					Event e = ForFrame( EventType.MouseUp );
					e.button = key - KeyCode.Mouse0;
					events.Add( e );
				}
			return events;
		}
	}
}
