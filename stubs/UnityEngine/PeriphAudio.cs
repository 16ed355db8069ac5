// Stand-in for Unity's AudioClip and AudioSource: nothing sounds, a source plays for the clip's length in real time (engine not available here)
using System;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}

		// length from a WAV header; other formats are taken as about 128 kbit/s
		internal static AudioClip FromBytes(string name, byte[] b)
		{
			float len = b.Length / 16000f;
			if (b.Length > 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF")
			{
				int byteRate = BitConverter.ToInt32(b, 28);
				for (long i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToUInt32(b, (int)i + 4))
					if (Encoding.ASCII.GetString(b, (int)i, 4) == "data") { len = (float)BitConverter.ToUInt32(b, (int)i + 4) / byteRate; break; }
			}
			return new AudioClip { name = name, length = len };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop;
		float end = -1f;

		public bool isPlaying { get { return Time.realtimeSinceStartup < end; } }
		public void Play() { end = clip == null ? -1f : loop ? float.MaxValue : Time.realtimeSinceStartup + clip.length; }
		public void Stop() { end = -1f; }
	}
}
