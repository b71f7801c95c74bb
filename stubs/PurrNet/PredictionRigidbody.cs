// Stand-in for PurrNet's PredictedRigidbody: a predicted identity that reads and writes the Unity Rigidbody directly (the host is
// authoritative; the loop's physics step follows each tick) and raises the body's collision and trigger enter messages as predicted events.
using PurrNet.Pooling;
using UnityEngine;

namespace PurrNet.Prediction
{
    public struct PhysicsContactPoint { public Vector3 point; }
    public struct PhysicsCollision { public DisposableList<PhysicsContactPoint> contacts; }
    public delegate void OnCollisionDelegate(GameObject other, PhysicsCollision physicsEvent);
    public delegate void OnTriggerDelegate(GameObject other);

    [RequireComponent(typeof(Rigidbody))]
    public class PredictedRigidbody : StatelessPredictedIdentity
    {
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Vector3 position { get => rigidbody.position; set => rigidbody.position = value; }
        public Quaternion rotation { get => rigidbody.rotation; set => rigidbody.rotation = value; }
        public Vector3 velocity { get => rigidbody.velocity; set => rigidbody.velocity = value; }
        public Vector3 linearVelocity { get => rigidbody.velocity; set => rigidbody.velocity = value; }
        public bool isKinematic { get => rigidbody.isKinematic; set => rigidbody.isKinematic = value; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => rigidbody.AddForce(force, mode);
        public event OnCollisionDelegate onCollisionEnter;
        public event OnTriggerDelegate onTriggerEnter;

        void OnCollisionEnter(Collision collision)
        {
            var contacts = DisposableList<PhysicsContactPoint>.Create();
            foreach (var c in collision.contacts) contacts.Add(new PhysicsContactPoint { point = c.point });
            onCollisionEnter?.Invoke(collision.gameObject, new PhysicsCollision { contacts = contacts });
            contacts.Dispose();
        }

        void OnTriggerEnter(Collider other) => onTriggerEnter?.Invoke(other.gameObject);
    }
}
