// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: silent playback that keeps time (isPlaying ends after clip.length).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { objectName = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		private bool playing;
		private float startPosition;
		private double startedAt, oneShotEnd = double.MinValue;

		public float time
		{
			get
			{
				if (!playing)
					return startPosition;
				// Time follows the scaled game clock here; Unity's audio clock ignores
				// Time.timeScale, so playback there keeps pace when the game is slowed or paused.
				float elapsed = (float)(Player.scaledTime - startedAt);
				return loop && (object)clip != null && clip.length > 0 ? elapsed % clip.length : elapsed;
			}
			set
			{
				if (playing)
					startedAt = Player.scaledTime - value;
				else
					startPosition = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				bool clipPlays = playing && (object)clip != null && (loop || Player.scaledTime - startedAt < clip.length);
				return clipPlays || Player.scaledTime < oneShotEnd;
			}
		}

		public void Play()
		{
			playing = true;
			startedAt = Player.scaledTime - startPosition;
			startPosition = 0;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if ((object)oneShot != null)
				oneShotEnd = Player.scaledTime + oneShot.length;
		}

		public void Stop()
		{
			playing = false;
			oneShotEnd = double.MinValue;
		}
	}
}
