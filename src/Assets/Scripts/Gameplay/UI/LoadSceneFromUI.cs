/*
 * Starts loading the configured scene behind the loading screen; on any exception it logs it,
 * shows an error text, then releases its loading operation.
 */
using System;
using System.Threading.Tasks;
using PurrNet;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneFromUI : MonoBehaviour
{
    [SerializeField, PurrScene]
    private string _sceneName;

    [SerializeField]
    private string _loadingMessage = "Loading ...";

    public async void LoadScene()
    {
        try
        {
            LoadingScreen.StartLoading(_loadingMessage);
            // Gives the loading screen's fade-in, 0.25 s by default, time to run before the scene
            // load starts.
            await Task.Delay(250);
            // A null operation is turned into an exception so the catch path handles it.
            if (SceneManager.LoadSceneAsync(_sceneName) == null)
                throw new ArgumentException("Scene " + _sceneName + " is not in the build");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            LoadingScreen.SetText("Failed to load scene " + _sceneName);
            await Task.Delay(250);
            LoadingScreen.StopLoading();
        }
    }
}
