/*
 * Writes a slider value, rounded to a whole number, into this object's text component.
 */
using TMPro;
using UnityEngine;

public class SliderText : MonoBehaviour
{
    private TMP_Text textComponent;

    void Awake()
    {
        textComponent = GetComponent<TMP_Text>();
    }

    public void SetSliderValue(float sliderValue)
    {
        if (textComponent == null)
            textComponent = GetComponent<TMP_Text>();
        // Halves round to even, so 2.5 shows as 2.
        textComponent.text = Mathf.Round(sliderValue).ToString();
    }
}
