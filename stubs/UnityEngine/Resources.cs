// Stand-in for the engine's Resources: the engine's built-in asset store is not here, so nothing is found.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load( string path )
		{
			return null;
		}
	}
}
