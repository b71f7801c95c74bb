/*
 * Lets a GameObject be destroyed by calling gameObject.Destroy(), which forwards to Unity's
 * Object.Destroy.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static void Destroy(this GameObject gameObject)
    {
        Object.Destroy(gameObject);
    }
}
