// Stand-in for the Unity engine: audio. No sound is made; a source plays a clip for the clip's
// length (or until stopped when looping), measured in unscaled time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] int samples_;
        [SerializeField] int channels_ = 1;
        [SerializeField] int frequency_ = 44100;

        public float length { get { return frequency_ > 0 ? (float)samples_ / frequency_ : 0f; } }

        /// <summary>
        /// The stream flag is ignored here, while Unity uses it to create a streaming clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples_ = lengthSamples;
            clip.channels_ = channels;
            clip.frequency_ = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Unity clamps volume to the range 0 to 1, but this field keeps any value it is given.
        /// </summary>
        public float volume = 1f;
        public bool loop;
        [System.NonSerialized] bool started;
        [System.NonSerialized] float startTime;

        public bool isPlaying
        {
            get
            {
                if (!started || clip == null) return false;
                return loop || Time.unscaledTime - startTime < clip.length;
            }
        }

        public void Play()
        {
            started = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            started = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
