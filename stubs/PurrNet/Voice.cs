// Stand-in for PurrNet.Voice: no microphone and no audio here; the voice player keeps its muted state, lip sync its preset.
// Host entry point: AudioDevices.SetDevices(params string[] names) plugs in named microphones (none by default).
using System.Collections.Generic;
using UnityEngine;

namespace PurrNet.Voice
{
    public interface IAudioInputSource { }
    public struct AudioDeviceInfo { public string displayName; }

    public class MicrophoneDevice : IAudioInputSource
    {
        internal MicrophoneDevice(string name) => device = new AudioDeviceInfo { displayName = name };
        public AudioDeviceInfo device { get; }
    }

    public static class AudioDevices
    {
        static readonly List<MicrophoneDevice> list = new();
        public static IReadOnlyList<MicrophoneDevice> devices => list;
        public static void SetDevices(params string[] names) { list.Clear(); foreach (var n in names) list.Add(new MicrophoneDevice(n)); }
    }

    public class PurrVoicePlayer : MonoBehaviour
    {
        public bool muted { get; set; }
    }
}

namespace PurrNet.Voice.LipSync
{
    public class PhonemeSpritePreset : ScriptableObject { }

    public class PurrLipSyncSprite : MonoBehaviour
    {
        public PhonemeSpritePreset _materialPreset;
    }
}
