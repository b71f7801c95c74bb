using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Animations;

/// <summary>
/// Plays scene-dependent music through one AudioSource. The Main Menu and Lobby scenes get fixed
/// tracks. Any other scene fades the current track out and starts a random timer. When the timer
/// runs out, the next entry of randomMusic is faded in, and once the fade-in is done the next timer
/// is scheduled with the clip's length added. Each of the three coroutine kinds keeps its handle,
/// and the handle is stopped before a new one starts, so at most one of each kind runs.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    [SerializeField] float defaultMusicVolume;
    [SerializeField] float fadeSpeed;
    [SerializeField] float minRandomTime;
    [SerializeField] float maxRandomTime;

    [SerializeField] AudioClip menuMusic;
    [SerializeField] AudioClip lobbyMusic;
    [SerializeField] AudioClip[] randomMusic;

    [SerializeField] AudioSource musicAudioSource;

    Coroutine musicSwitching;
    Coroutine randomMusicTimer;
    Coroutine musicStopping;

    int randomMusicIndex;

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void Awake()
    {
        // Picks a random starting point, and RandomizationTimer increments before playing, so the
        // first random track is the one after this index. An empty array gives 0 here.
        randomMusicIndex = Random.Range(0, randomMusic.Length);
        if (instance != null)
        {
            PurrNet.UnityProxy.Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public void StartRandomMusic(float additionalTime)
    {
        if (randomMusicTimer != null)
        {
            StopCoroutine(randomMusicTimer);
        }

        randomMusicTimer = StartCoroutine(RandomizationTimer(additionalTime));
    }

    /// <summary>
    /// Waits a random gap plus additionalTime, then advances the index with wraparound. With 3
    /// clips and index 2, the index becomes 0.
    /// </summary>
    IEnumerator RandomizationTimer(float additionalTime)
    {
        yield return new WaitForSeconds(Random.Range(minRandomTime, maxRandomTime) + additionalTime);
        randomMusicIndex += 1;
        if (randomMusicIndex >= randomMusic.Length)
        {
            randomMusicIndex = 0;
        }
        StartMusic(randomMusic[randomMusicIndex]);
    }

    /// <summary>
    /// Scenes are matched by exact name. Menu and lobby cancel any pending random timer so gameplay
    /// music cannot cut in.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Main Menu")
        {
            StartMusic(menuMusic);
            if (randomMusicTimer != null)
            {
                StopCoroutine(randomMusicTimer);
            }
        }
        else if (scene.name == "Lobby")
        {
            StartMusic(lobbyMusic);
            if (randomMusicTimer != null)
            {
                StopCoroutine(randomMusicTimer);
            }
        }
        else
        {
            StopCurrentMusic();

            StartRandomMusic(0);
        }
    }

    public void StopCurrentMusic()
    {
        if (musicStopping != null)
        {
            StopCoroutine(musicStopping);
        }

        musicStopping = StartCoroutine(FadeOutTrack());
    }

    /// <summary>
    /// Mathf.Lerp toward 0 each frame is an exponential decay that never reaches 0 exactly, so the
    /// loop stops below 0.01 and the volume is then set to 0.
    /// </summary>
    IEnumerator FadeOutTrack()
    {
        if (musicAudioSource.clip != null && musicAudioSource.isPlaying)
        {
            while (musicAudioSource.volume > 0.01f)
            {
                musicAudioSource.volume = Mathf.Lerp(musicAudioSource.volume, 0f, Time.deltaTime * fadeSpeed * 2);
                yield return new WaitForEndOfFrame();
            }
        }

        musicAudioSource.volume = 0;
    }

    public void StartMusic(AudioClip newClip)
    {
        if (musicSwitching != null)
        {
            StopCoroutine(musicSwitching);
        }

        musicSwitching = StartCoroutine(FadeToTrack(newClip));
    }

    /// <summary>
    /// Fades out faster in menu or lobby (×4) than in gameplay (×2). It swaps the clip at volume 0
    /// and fades in (×2 in menu, ×0.8 in gameplay). With fadeSpeed 1 and a 0.016 s frame, the
    /// gameplay fade-in closes 1.28% of the remaining gap each frame.
    /// </summary>
    IEnumerator FadeToTrack(AudioClip newClip)
    {
        if (musicAudioSource.clip != null && musicAudioSource.isPlaying)
        {
            while (musicAudioSource.volume > 0.01f)
            {
                if (InLobbyOrMenu())
                {
                    musicAudioSource.volume = Mathf.Lerp(musicAudioSource.volume, 0f, Time.deltaTime * fadeSpeed * 4);
                }
                else
                {
                    musicAudioSource.volume = Mathf.Lerp(musicAudioSource.volume, 0f, Time.deltaTime * fadeSpeed * 2);
                }
                yield return new WaitForEndOfFrame();
            }
        }

        musicAudioSource.volume = 0;
        musicAudioSource.clip = newClip;
        musicAudioSource.Play();

        // The fade-in stops 0.01 short of the target, because the lerp only approaches
        // defaultMusicVolume, and the next line sets the exact value.
        while (musicAudioSource.volume < (defaultMusicVolume - 0.01f))
        {
            if (InLobbyOrMenu())
            {
                musicAudioSource.volume = Mathf.Lerp(musicAudioSource.volume, defaultMusicVolume, Time.deltaTime * fadeSpeed * 2);
            }
            else
            {
                musicAudioSource.volume = Mathf.Lerp(musicAudioSource.volume, defaultMusicVolume, Time.deltaTime * fadeSpeed * 0.8f);
            }

            yield return new WaitForEndOfFrame();
        }
        musicAudioSource.volume = defaultMusicVolume;

        // Outside menu and lobby, the clip's length is added to the delay so the next random track
        // starts after this one would finish, plus the random gap.
        if (!InLobbyOrMenu())
        {
            if (newClip != null)
            {
                StartRandomMusic(newClip.length);
            }
            else
            {
                StartRandomMusic(0);
            }
        }
    }

    bool InLobbyOrMenu()
    {
        return SceneManager.GetActiveScene().name == "Main Menu" || SceneManager.GetActiveScene().name == "Lobby";
    }
}
