// Stand-in for the engine's Transform: where a GameObject is.
namespace UnityEngine
{
	public class Transform : Component
	{
		public Vector3 position;
	}
}
