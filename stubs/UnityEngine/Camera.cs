// Stand-in for the engine's Camera: keeps its settings; its pixel size is the screen's.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera current;

		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float orthographicSize = 5f;

		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				for ( int i = 0; i < GameObject.live.Count; i++ )
				{
					Camera camera = GameObject.live[i].camera;
					if ( camera != null && camera.enabled )
						return camera;
				}
				return null;
			}
		}
	}
}
