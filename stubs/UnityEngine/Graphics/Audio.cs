// Engine stand-in: UnityEngine.AudioSource and AudioClip (plain: they keep their state, no sound is made).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop, playOnAwake = true;

		public void Play() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
