/*
 * Holds four finger Transform references for other scripts to read; it has no logic.
 */
using UnityEngine;

public class FingerTargets : MonoBehaviour
{
    public Transform thumb;
    public Transform index;
    public Transform middle;
    public Transform pinky;
}
