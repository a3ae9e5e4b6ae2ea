// Stand-in for the engine's UnityEngine.SceneManagement, which two game files import; scenes are not used.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
