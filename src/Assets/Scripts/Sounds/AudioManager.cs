/*
 * Plays named sounds as 3D audio. Each Sound entry keeps one child AudioSource per clip, and the
 * sources are used in turn. Start builds every source up front. Play rebuilds a destroyed source
 * when needed, moves it onto the target transform, plays it and advances the rotation. Stop halts
 * the source that played most recently, and IsPlaying checks all of them. A newer AudioManager
 * replaces an existing one by destroying the old one's object.
 */
using System;
using UnityEngine;

/// <summary>
/// A sound defined in the Inspector. At runtime it gets one source per clip, and sourceToPlay holds
/// the index of the next source to use.
/// </summary>
[Serializable]
public class Sound
{
    public string name;

    public AudioClip[] clips;

    [Range(0f, 2f)]
    public float volume;
    [Range(0.1f, 3f)]
    public float pitch;

    public bool loop;
    [HideInInspector]
    public AudioSource[] sources;
    [HideInInspector]
    public int sourceToPlay;
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public Sound[] sounds;

    public UnityEngine.Audio.AudioMixerGroup audioMixerGroup;

    private void Start()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }

        instance = this;

        foreach (Sound sound in sounds)
        {
            sound.sources = new AudioSource[sound.clips.Length];
            for (int i = 0; i < sound.clips.Length; i++)
            {
                InitSource(sound, i);
            }
        }
    }

    /// <summary>
    /// Creates a GameObject named after the clip under this manager and gives it a fully 3D
    /// AudioSource with doppler off. The source copies the Sound's volume, pitch and loop. Errors
    /// such as a missing clip are logged, not thrown.
    /// </summary>
    public void InitSource(Sound sound, int clipIndex)
    {
        try
        {
            GameObject source = new GameObject(sound.clips[clipIndex].name);
            source.transform.parent = transform;
            sound.sources[clipIndex] = source.AddComponent<AudioSource>();
            sound.sources[clipIndex].clip = sound.clips[clipIndex];
            sound.sources[clipIndex].volume = sound.volume;
            sound.sources[clipIndex].pitch = sound.pitch;
            sound.sources[clipIndex].loop = sound.loop;
            sound.sources[clipIndex].outputAudioMixerGroup = audioMixerGroup;
            sound.sources[clipIndex].spatialBlend = 1f;
            sound.sources[clipIndex].spatialize = true;
            sound.sources[clipIndex].dopplerLevel = 0f;
            sound.sources[clipIndex].spread = 60f;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Play(string name, Transform soundObject)
    {
        try
        {
            Sound sound = Array.Find(sounds, sound => sound.name == name);

            if (sound == null)
            {
                return;
            }

            // A source is reparented to the transform it played on, so it can be destroyed with
            // that object. In that case it is rebuilt here.
            if (sound.sources[sound.sourceToPlay] == null)
            {
                InitSource(sound, sound.sourceToPlay);
            }
            sound.sources[sound.sourceToPlay].transform.position = soundObject.position;
            sound.sources[sound.sourceToPlay].transform.parent = soundObject;
            sound.sources[sound.sourceToPlay].Play();
            // For example, with three clips sourceToPlay goes 0, 1, 2 and then wraps back to 0.
            sound.sourceToPlay++;
            if (sound.sourceToPlay >= sound.sources.Length)
            {
                sound.sourceToPlay = 0;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public void Stop(string name)
    {
        try
        {
            if (sounds == null)
            {
                return;
            }
            Sound sound = Array.Find(sounds, sound => sound.name == name);

            if (sound == null)
            {
                return;
            }

            if (sound.sources == null)
            {
                return;
            }

            // Takes the index just before sourceToPlay, wrapping around. With sourceToPlay 0 and
            // three sources: (0 + 3 - 1) % 3 = 2.
            int lastPlayed = (sound.sourceToPlay + sound.sources.Length - 1) % sound.sources.Length;
            if (sound.sources[lastPlayed] == null)
            {
                return;
            }
            sound.sources[lastPlayed].Stop();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public bool IsPlaying(string name)
    {
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            return false;
        }

        foreach (AudioSource source in sound.sources)
        {
            if (source != null && source.isPlaying)
                return true;
        }

        return false;
    }
}
