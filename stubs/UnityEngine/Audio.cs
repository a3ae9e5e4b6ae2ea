// Stand-in for the engine's AudioClip and AudioSource: keep their settings and play state; no sound is played.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public bool isReadyToPlay = true;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public int priority = 128;
		public float panLevel = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
