// Stand-in for Cinemachine: virtual cameras with lens and priority, impulse sources (no shake is drawn), and a brain.
// Host entry point: put a CinemachineBrain on the main Camera's object; each LateUpdate it moves that object to the
//   enabled CinemachineCamera with the highest Priority, as Cinemachine does.
using UnityEngine;

namespace Unity.Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineCamera : MonoBehaviour
    {
        public LensSettings Lens = new() { FieldOfView = 60 };
        public int Priority;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public Vector3 DefaultVelocity = Vector3.down;
        public void GenerateImpulseWithForce(float force) { }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineCamera best = null;
            foreach (var c in FindAll<CinemachineCamera>())
                if (c.isActiveAndEnabled && (best == null || c.Priority > best.Priority)) best = c;
            if (best != null) transform.SetPositionAndRotation(best.transform.position, best.transform.rotation);
        }
    }
}
