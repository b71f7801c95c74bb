/*
 * Keeps a static map from owner id to each player's item slot, with separate owner and observer
 * transforms. A duplicate id keeps the first registration; removing an absent id does nothing.
 */
using PurrNet;
using UnityEngine;
using System.Collections.Generic;

public class PlayerItemSlot : MonoBehaviour
{
    [SerializeField] public Transform ownerItemSlot;
    [SerializeField] public Transform observerItemSlot;

    public static Dictionary<ulong, PlayerItemSlot> playerItemSlots = new Dictionary<ulong, PlayerItemSlot>();

    public void Initialize(ulong ownerID)
    {
        if (!playerItemSlots.ContainsKey(ownerID))
        {
            playerItemSlots.Add(ownerID, this);
        }
    }
    
    public void CleanUp(ulong ownerID)
    {
        if (playerItemSlots.ContainsKey(ownerID))
        {
            playerItemSlots.Remove(ownerID);
        }
    }
}
