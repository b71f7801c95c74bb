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
            await Task.Delay(250);
            SceneManager.LoadSceneAsync(_sceneName);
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
