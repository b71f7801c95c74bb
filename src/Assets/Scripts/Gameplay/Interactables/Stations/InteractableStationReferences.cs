/*
 * Keeps a station's item slot transform and the world position it had at Start.
 */
using UnityEngine;

public class InteractableStationReferences : MonoBehaviour
{
    public Transform ItemSlot;

    [HideInInspector] public Vector3 originalSlotPosition;

    public void Start()
    {
        // Stations offset the slot from this stored start point, so the offset does not build up
        // across repeated placements.
        originalSlotPosition = ItemSlot.position;
    }
}
