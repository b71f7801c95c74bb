// Stand-in for Unity UI (uGUI) and its event system: widgets keep the state the game sets; nothing is drawn.
// Host entry points: EventSystem.Click(gameObject) sends pointer down, up and click to the first handlers found on the
//   object or its parents (needs an enabled EventSystem in the scene; Button then invokes onClick if interactable);
//   Button.onClick.Invoke(); Slider.value / minValue / maxValue; EventSystem.current.currentSelectedGameObject.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { }
    public interface IPointerExitHandler : IEventSystemHandler { }

    public class PointerEventData { }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }

        public static bool Click(GameObject target)
        {
            if (current == null || !target.activeInHierarchy) return false;
            var e = new PointerEventData();
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(e));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(e));
            return Send<IPointerClickHandler>(target, h => h.OnPointerClick(e));
        }

        static bool Send<T>(GameObject g, Action<T> f)
        {
            for (var t = g.transform; t != null; t = t.parent)
            {
                var hs = Array.FindAll(t.GetComponents<T>(), h => h is not Behaviour b || b.isActiveAndEnabled);
                foreach (var h in hs) f(h);
                if (hs.Length > 0) return true;
            }
            return false;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable;
        public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new();
        public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        [SerializeField] float min, max = 1, val;
        public UnityEvent<float> onValueChanged { get; set; } = new();
        public float minValue { get => min; set { min = value; this.value = val; } }
        public float maxValue { get => max; set { max = value; this.value = val; } }
        public float value
        {
            get => val;
            set
            {
                var v = Mathf.Clamp(value, min, max);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// This does nothing, unlike Unity, which recomputes the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
