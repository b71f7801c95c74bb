/*
 * Plays a different ambience loop per scene: from Start on, each change of active scene puts on
 * the shared AudioSource the clip of the first entry whose sceneName appears in the new scene's
 * name, then plays it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AmbienceManager : MonoBehaviour
{
    [System.Serializable]
    public struct SceneAmbience
    {
        public string sceneName;
        public AudioClip audioClip;
    }

    [SerializeField] private SceneAmbience[] sceneAmbiences;
    [SerializeField] private AudioSource ambienceSource;

    private void Start()
    {
        SceneManager.activeSceneChanged += OnChangeScene;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnChangeScene;
    }

    private void OnChangeScene(Scene oldScene, Scene newScene)
    {
        for (int i = 0; i < sceneAmbiences.Length; i++)
        {
            // Contains is a substring test, so "Forest" also matches "ForestCave"; if no entry
            // matches, the clip already playing carries on.
            if (newScene.name.Contains(sceneAmbiences[i].sceneName))
            {
                ambienceSource.clip = sceneAmbiences[i].audioClip;
                ambienceSource.Play();
                break;
            }
        }
    }
}
