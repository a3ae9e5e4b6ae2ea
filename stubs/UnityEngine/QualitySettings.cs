// Stand-in for the engine's QualitySettings: keeps the chosen level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}
}
