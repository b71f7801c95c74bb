/*
 * Answers ground queries for the player from its predicted rigidbody position. It uses a sphere
 * overlap at the feet plus a downward ray whose nearest hit decides how steep the surface is.
 * IsGrounded, IsOnSteepSlope and IsOnSlope each cast the same 3-unit ray into their own buffer.
 * IsOnSlope also records the hit normal and point for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerGroundedCheck : MonoBehaviour
{
    public static readonly float WaterHeight = 14.4f;
    [SerializeField] private float feetRadius = 0.15f;
    [SerializeField] private LayerMask groundLayers;
    
    [SerializeField] private float downOffset = 1.1f;
    
    private RaycastHit[] isGroundedHitBuffer = new RaycastHit[10];
    private RaycastHit[] steepSlopeHitBuffer = new RaycastHit[10];
    private RaycastHit[] slopeHitBuffer = new RaycastHit[10];
    /// <summary>
    /// Ray hits come back unordered, so each query sorts only the filled part of its buffer to find
    /// the nearest hit first.
    /// </summary>
    private static readonly IComparer<RaycastHit> nearestHitFirst = Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));
    
    [HideInInspector] public Vector3 slopeNormal;
    [HideInInspector] public Vector3 groundPoint;
    private PurrNet.Prediction.PredictedRigidbody playerRigidbody;
    
    private void Awake()
    {
        playerRigidbody = GetComponent<PurrNet.Prediction.PredictedRigidbody>();
    }
    
    public bool InWater()
    {
        return playerRigidbody.position.y <= WaterHeight;
    }
    
    public bool IsGrounded() 
    {
        // The sphere sits feetRadius above the foot point, so with the defaults its centre is 0.95
        // below the body and its bottom 1.1 below.
        var grounded = Physics.CheckSphere(playerRigidbody.position + Vector3.down * downOffset + Vector3.up * feetRadius, feetRadius, groundLayers);
        
        var numHits = Physics.RaycastNonAlloc(playerRigidbody.position, Vector3.down, isGroundedHitBuffer, 3, groundLayers);
        System.Array.Sort(isGroundedHitBuffer, 0, numHits, nearestHitFirst);
        if (numHits > 0)
        {
            // A dot above 0.5 means the surface is less than 60 degrees from level. With no ray
            // hit, the sphere test alone decides.
            var dot = Vector3.Dot(Vector3.up, isGroundedHitBuffer[0].normal) > 0.5f;
            
            return grounded && dot;
        }
        
        return grounded;
    }
    
    private void OnDrawGizmosSelected()
    {
        // The component is fetched here because Awake does not run when gizmos are drawn in the
        // editor.
        var rb = GetComponent<PurrNet.Prediction.PredictedRigidbody>();
        if(!rb)
            return;
        
        Vector3 offset = rb.position + Vector3.down * downOffset + Vector3.up * feetRadius;   
        
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(offset, feetRadius);
    }
    
    public bool IsOnSteepSlope()
    {
        var numHits = Physics.RaycastNonAlloc(playerRigidbody.position, Vector3.down, steepSlopeHitBuffer, 3, groundLayers);
        System.Array.Sort(steepSlopeHitBuffer, 0, numHits, nearestHitFirst);
        if (numHits > 0)
        {
            var dot = Vector3.Dot(Vector3.up, steepSlopeHitBuffer[0].normal) > 0.5f;
            
            return !dot;
        }
        
        return false;
    }

    public bool IsOnSlope(bool isGrounded)
    {
        var numHits = Physics.RaycastNonAlloc(playerRigidbody.position, Vector3.down, slopeHitBuffer, 3, groundLayers);
        System.Array.Sort(slopeHitBuffer, 0, numHits, nearestHitFirst);
        if (isGrounded && numHits > 0)
        {
            slopeNormal = slopeHitBuffer[0].normal;
            groundPoint = slopeHitBuffer[0].point;
            
            // Any real hit has a non-zero normal, so this is true on level ground too; callers
            // read the stored normal to get the incline.
            return slopeNormal != Vector3.zero;
        }
        return false;
    }
}
