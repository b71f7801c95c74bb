/*
 * Clears all loading operations on Start, with no network spawn needed.
 */
using UnityEngine;

public class LocalLoadingScreenFinishEvent : MonoBehaviour
{
    private void Start()
    {
        LoadingScreen.StopAllLoading();
    }
}
