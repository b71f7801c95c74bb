// Stand-in for TextMesh Pro: text, input field and dropdown components that keep what the game sets; nothing is drawn.
// Host entry points: TMP_Text.text; TMP_InputField.text and isFocused (set by ActivateInputField on an active field);
//   TMP_Dropdown.value (fires onValueChanged) and options.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public bool isFocused { get; private set; }
        // A field whose own object is inactive ignores it (its parents are not asked: a joined instance's HUD is hidden on the shared screen).
        public void ActivateInputField() { if (gameObject.activeSelf && enabled) isFocused = true; }
        public void DeactivateInputField(bool clearSelection = false)
        {
            isFocused = false;
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) => this.text = text;
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int val;
        public List<OptionData> options { get; set; } = new();
        public DropdownEvent onValueChanged { get; set; } = new();
        public int value { get => val; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool notify)
        {
            if (options.Count == 0 || (v = Mathf.Clamp(v, 0, options.Count - 1)) == val) return;
            val = v;
            if (notify) onValueChanged.Invoke(v);
        }
        public void AddOptions(List<string> options) { foreach (var o in options) this.options.Add(new OptionData(o)); }
        public void ClearOptions() { options.Clear(); val = 0; }
        /// <summary>
        /// This does nothing here; in TextMesh Pro it redraws the caption and image for the
        /// selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
