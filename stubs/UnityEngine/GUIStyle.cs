// Stand-in for the engine's GUIStyle, GUIStyleState and GUISkin: keep what is set on them.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle textField = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}
}
