/*
 * A persistent single overlay that fades in while any loading operation is open and fades out when
 * none are. The static StartLoading adds one operation and sets the text, StopLoading removes one,
 * and StopAllLoading clears them all; the last two also point the canvas at the main camera when
 * one exists. Update eases the alpha through an in-out cubic curve.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    private static LoadingScreen _instance;

    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private RectTransform _screen;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private CanvasGroup _group;
    [SerializeField]
    private TMP_Text _text;
    [SerializeField]
    private float _transitionDuration = 0.25f;

    /// <summary>
    /// True only when an instance exists and at least one operation is open.
    /// </summary>
    public static bool isLoading => _instance && _instance._loadingOperations > 0;
    private int _loadingOperations;
    private float _timer;

    private void Awake()
    {
        // Any second instance destroys its own object, so the first stays the one the static
        // methods use.
        if (_instance)
        {
            PurrNet.UnityProxy.Destroy(gameObject);
            return;
        }
        _instance = this;
        PurrNet.UnityProxy.DontDestroyOnLoad(gameObject);
        _group.alpha = 0f;
        _group.blocksRaycasts = false;
        _canvas.gameObject.SetActive(true);
    }

    private static float InCubic(float t)
    {
        return t * t * t;
    }

    private static float InOutCubic(float t)
    {
        // Example: t = 0.25 gives 0.5³ / 2 = 0.0625, and t = 0.75 gives 1 - 0.0625 = 0.9375.
        if (t < 0.5f)
            return InCubic(t * 2f) / 2f;
        else
            return 1f - (InCubic((1f - t) * 2f) / 2f);
    }

    private void Update()
    {
        var loading = _loadingOperations > 0;
        // The timer moves at one unit per second, so with a duration of 0.25 each fade takes 0.25
        // s.
        _timer = Mathf.MoveTowards(_timer, loading ? _transitionDuration : 0f, Time.deltaTime);
        var t = InOutCubic(_timer / _transitionDuration);
        _group.alpha = t;
        _group.blocksRaycasts = loading;
    }

    public static void StartLoading(string text = "")
    {
        if (!_instance)
            return;

        _instance._loadingOperations++;
        _instance._text.text = text;
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_instance._text.rectTransform.parent.GetComponent<RectTransform>());
    }

    public static void SetText(string text)
    {
        if (!_instance)
            return;

        _instance._text.text = text;
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_instance._text.rectTransform.parent.GetComponent<RectTransform>());
    }

    public static void StopAllLoading()
    {
        if(!_instance)
            return;
        
        if (MainCamera.instance)
            _instance._canvas.worldCamera = MainCamera.instance.mainCamera;
        
        _instance._loadingOperations = 0;
    }

    public static void StopLoading()
    {
        if (!_instance)
            return;
        
        if(MainCamera.instance)
            _instance._canvas.worldCamera = MainCamera.instance.mainCamera;
        
        // Extra StopLoading calls clamp the count at zero rather than letting it go negative.
        _instance._loadingOperations--;
        if (_instance._loadingOperations < 0)
            _instance._loadingOperations = 0;
    }
}
