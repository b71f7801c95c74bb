/*
 * Shows a floating label with the ore's metal name and form above the item, fading it in within 8
 * units of the main camera and hiding it while the item is held.
 */
using PurrNet;
using PurrNet.Packing;
using PurrNet.Prediction;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class InteractableOre : MonoBehaviour
{
    public MetalData metalData;
    
    [SerializeField] private GameObject label;
    [SerializeField] private TMP_Text labelText;

    [SerializeField] private string metalForm;

    private SphereCollider sphereCollider;
    private BoxCollider boxCollider;
    private InteractableItem interactableItem;

    private void Awake()
    {
        interactableItem = GetComponent<InteractableItem>();

        // Either collider may be missing; Update then falls back to the transform position.
        TryGetComponent<SphereCollider>(out sphereCollider);
        TryGetComponent<BoxCollider>(out boxCollider);
    }

    /// <summary>
    /// Each frame the label eases toward 0.7 above the collider center, and its scale eases toward
    /// 0.003 or zero at 5 times delta per frame. The label is off while held or once its scale
    /// magnitude is 0.0003 or less.
    /// </summary>
    private void Update()
    {
        if (!label)
        {
            return;
        }
        
        Vector3 detectionPosition = transform.position;
        if (sphereCollider)
        {
            detectionPosition = sphereCollider.bounds.center;
        }
        else if (boxCollider)
        {
            detectionPosition = boxCollider.bounds.center;
        }

        label.transform.position = Vector3.Lerp(label.transform.position, detectionPosition + Vector3.up * 0.7f,5 * Time.deltaTime);

        Vector3 worldScale = Vector3.Distance(Camera.main.transform.position, transform.position) <= 8 && !interactableItem.IsHeld(interactableItem.currentState) ? Vector3.one * 0.003f : Vector3.zero;
        label.transform.localScale = Vector3.Lerp(label.transform.localScale, worldScale,5 * Time.deltaTime);

        label.SetActive(!interactableItem.IsHeld(interactableItem.currentState) && label.transform.localScale.magnitude > 0.0003f);

        labelText.text = metalData.metalName + " " + metalForm;
    }
}
