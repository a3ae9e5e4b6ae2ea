// Stand-in for the engine's Random: a shared pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random source = new System.Random();

		public static float value
		{
			get
			{
				lock ( source )
					return (float)source.NextDouble();
			}
		}
	}
}
