// Stand-in for Unity audio: clips with a length, sources that play (silently) until the clip's time runs out, a mixer that stores its parameters.
// Host entry points: AudioClip.Create(name, lengthSeconds); AudioMixer.GetFloat; new AudioMixer() / new AudioMixerGroup().
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> values = new();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
        public static AudioClip Create(string name, float length) => new() { name = name, length = length };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float vol = 1;
        bool playing;
        float start;
        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public bool spatialize { get; set; }
        // A clip lasts length / |pitch| seconds of game time.
        public bool isPlaying => playing && clip != null && (loop || Time.time < start + clip.length / Mathf.Abs(pitch));
        public void Play() { playing = clip != null; start = Time.time; }
        public void Stop() => playing = false;
        void OnDisable() => playing = false;
    }
}
