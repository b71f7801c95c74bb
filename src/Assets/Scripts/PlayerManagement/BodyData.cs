/*
 * Serializable record tying a body id to its mesh, recolor flag and achievement string.
 */
using UnityEngine;

[System.Serializable]
public struct BodyData
{
    public string id;
    public Mesh bodyMesh;
    public bool recolor;
    public string steamAchievement;
}
