/*
 * Holds one static reference to the first camera object that starts and caches its Camera
 * component; any later copy destroys itself.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static MainCamera instance;
    [HideInInspector]
    public Camera mainCamera;

    private void Start()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        mainCamera = GetComponent<Camera>();
    }

}
