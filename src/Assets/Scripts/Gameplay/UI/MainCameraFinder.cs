/*
 * Keeps a canvas bound to a camera: in Awake, Start, Update and LateUpdate it assigns the main
 * camera whenever the canvas has none.
 */
using UnityEngine;

public class MainCameraFinder : MonoBehaviour
{
    [SerializeField]
    private Canvas _canvas;

    private void Awake()
    {
        TryFindNewCmr();
    }

    private void Start()
    {
        TryFindNewCmr();
    }

    private void Update()
    {
        TryFindNewCmr();
    }

    private void LateUpdate()
    {
        TryFindNewCmr();
    }

    private void TryFindNewCmr()
    {
        if (!_canvas.worldCamera)
        {
            _canvas.worldCamera = Camera.main;
            // Places the canvas 0.2 units in front of the camera.
            _canvas.planeDistance = 0.2f;
        }
    }
}
