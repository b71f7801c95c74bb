/*
 * Collects a transform's direct children into a new list in sibling order; grandchildren are left
 * out.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static List<Transform> GetChildrenAsList(this Transform parent)
    {
        var children = new List<Transform>();

        for (int i = 0; i < parent.childCount; i++)
        {
            children.Add(parent.GetChild(i));
        }

        return children;
    }
}
