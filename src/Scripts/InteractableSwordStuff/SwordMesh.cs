/*
 * Keeps a sword's mesh in step with hammer blows, grinding and dulling under network prediction.
 * RegisterHit, RegisterGrind and RegisterDulledSharpness only append entries to the predicted
 * State's lists. GetUnityState and SetUnityState then replay those entries onto the mesh through
 * TryUpdateMesh, which tracks how far it has got with the local simulatedDeformationData and
 * simulatedPaintData lists. DeformMesh moves vertices and PaintVertexColors edits the green
 * channel. Both edit local arrays that LateAwake fills, then push them to the mesh and colliders
 * through RecalculateMesh. Vertex colors act as masks: red marks deformable vertices, blue below
 * 0.1 marks joint (blunt) vertices, and green holds sharpness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PurrNet;
using PurrNet.Packing;
using PurrNet.Pooling;
using PurrNet.Prediction;
using Steamworks;
using UnityEngine;

public class SwordMesh : PredictedIdentity<SwordMesh.State>
{
    [SerializeField] private MeshFilter meshFilter;
    [SerializeField] private InteractableSword sword;
    /// <summary>
    /// Reassigned with the edited mesh on every RecalculateMesh.
    /// </summary>
    [SerializeField] public MeshCollider meshCollider;
    private SwordStats swordStats;

    /// <summary>
    /// Scales hammerStrength in RegisterHit before it is stored in the state, so replays use the
    /// scaled value.
    /// </summary>
    [SerializeField] private float metalBendMutliplier = 1f;
    
    /// <summary>
    /// These two flags are local fields, not part of State. They are set by RegisterGrind and
    /// RegisterDulledSharpness and read only by the achievement check.
    /// </summary>
    private bool hasSharpened = false;
    private bool hasDulled = false;
    
    /// <summary>
    /// Working copy of the mesh colors. Deformation and painting edit it, and RecalculateMesh
    /// writes it back.
    /// </summary>
    [HideInInspector]
    public Color[] vertexColors;
    [HideInInspector]
    public Mesh mesh;
    [HideInInspector]
    public Vector3[] vertices;
    [HideInInspector]
    public Vector3[] normals;
    /// <summary>
    /// Minimum world-space y gap that DeformMesh keeps between a non-joint vertex and the blade's
    /// center plane.
    /// </summary>
    private static readonly float MinBladeThickness = 0.02f;
    /// <summary>
    /// Entries already applied to the mesh. The list's Count is the index of the next state entry
    /// to replay.
    /// </summary>
    [HideInInspector]
    public List<DeformationData> simulatedDeformationData;
    [HideInInspector]
    public List<PaintData> simulatedPaintData;

    /// <summary>
    /// Built once in LateAwake from the triangle list. Used for smoothing in DeformMesh and for
    /// sharpness tests in PaintVertexColors.
    /// </summary>
    public Dictionary<int, List<int>> neighborTriangles;

    /// <summary>
    /// Local z of the blade's center plane. It stays 0 if no vertex is both deformable and blunt.
    /// </summary>
    private float centeredHeight = 0;

    private BoxCollider _boxCollider;

    /// <summary>
    /// Adds a child box collider on the "GroundCollider" layer, sized to the starting mesh bounds.
    /// RecalculateMesh resizes it after each edit.
    /// </summary>
    private void Awake()
    {
        GameObject colliderObject = new GameObject("SwordBoxCollider");
        colliderObject.transform.SetParent(transform, false);
        colliderObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        colliderObject.layer = LayerMask.NameToLayer("GroundCollider");
            
        _boxCollider = colliderObject.AddComponent<BoxCollider>();
        UpdateBoxCollider(meshFilter.sharedMesh.bounds);
    }
    
    private void UpdateBoxCollider(Bounds bounds)
    {
        _boxCollider.center = bounds.center;
        _boxCollider.size = bounds.size;
    }

    /// <summary>
    /// Unity's meshFilter.mesh gives this object its own mesh instance, and the array properties
    /// return copies. Edits therefore go to these arrays first and must be pushed back by
    /// RecalculateMesh.
    /// </summary>
    protected override void LateAwake()
    {
        simulatedDeformationData = new List<DeformationData>();
        simulatedPaintData = new List<PaintData>();

        mesh = meshFilter.mesh;
        vertices = mesh.vertices;
        normals = mesh.normals;
        vertexColors = mesh.colors;

        swordStats = GetComponent<SwordStats>();
        sword = GetComponent<InteractableSword>();
        
        // Clears sharpness on every vertex, so green only ever comes from grinding.
        for (var i = 0; i < vertexColors.Length; i++)
        {
            vertexColors[i].g = 0;
        }
        
        // Takes the z of the first vertex that is both deformable (red above 0.1) and blunt (blue
        // below 0.1) as the blade's center plane.
        for (var i = 0; i < vertices.Length; i++)
        {
            var isInSwordsCurrentlyDeformableArea = vertexColors[i].r > 0.1f; 
            var isBluntArea = vertexColors[i].b < 0.1f;
            
            if (isInSwordsCurrentlyDeformableArea && isBluntArea)
            {
                centeredHeight = vertices[i].z;
                break;
            }
        }
        
        neighborTriangles = VertexOperations.GetTriangleNeighbors(mesh.triangles, vertices);

        RecalculateMesh();
    }
    
    /// <summary>
    /// Stores the hit in local space so a replay does not depend on where the sword is at replay
    /// time. Heat is read now and kept in the entry, so every replay uses the same heat.
    /// </summary>
    public void RegisterHit(Vector3 hitPoint, float hammerRadius, float hammerStrength, float hammerSmoothing)
    {
        var deformationData = new DeformationData(transform.InverseTransformPoint(hitPoint), hammerRadius, hammerStrength * metalBendMutliplier, hammerSmoothing, GetComponent<SwordHeat>().GetHeat());

        currentState.deformationData.Add(deformationData);
    }
    
    /// <summary>
    /// A dulling entry carries only an amount. Its position and radius are zero, and
    /// PaintVertexColors treats any nonzero amount as dulling. An amount of exactly 0 therefore
    /// replays as a grind at the local origin with radius 0.
    /// </summary>
    public void RegisterDulledSharpness(float dullingAmount)
    {
        var paintData = new PaintData(dullingAmount);
        
        currentState.paintData.Add(paintData);

        hasDulled = true;
    }

    public void RegisterGrind(Vector3 hitPoint, float whetStoneRadius){
        
        #region Achievement
        // The achievement is set only after this instance has seen both a dulling and a grind, and
        // only when the sword's latest owner equals the local player's id.
        if(hasSharpened && hasDulled && sword.currentState.latestOwner != null) {
            if(predictionManager.localPlayer != null) {
                if(sword.currentState.latestOwner == predictionManager.localPlayer.Value.id.value) {
                    SteamUserStats.SetAchievement("RESHARPEN");
                    SteamUserStats.StoreStats();
                }
            }
        }
        #endregion
        
        
        var paintData = new PaintData(transform.InverseTransformPoint(hitPoint), whetStoneRadius);
        currentState.paintData.Add(paintData);
        
        hasSharpened = true;
    }
    
    /// <summary>
    /// Sword stats are recomputed only when this call actually applied an entry to the mesh.
    /// </summary>
    protected override void GetUnityState(ref State state)
    {
        if (TryUpdateMesh(state))
            swordStats.UpdateMeshStats();
    }
    
    protected override void SetUnityState(State state)
    {
        TryUpdateMesh(state);
    }

    /// <summary>
    /// Applies at most one pending entry per call, and all deformations come before any paint
    /// entry. For example, with 3 deformations in the state and 1 already applied, this call
    /// applies index 1 and returns true, and pending paint waits two more calls. If the state holds
    /// fewer entries than were applied, nothing is undone and the method returns false.
    /// </summary>
    private bool TryUpdateMesh(State state)
    {
        if (!state.deformationData.isDisposed && simulatedDeformationData.Count < state.deformationData.Count())
        {
            var deformationData = state.deformationData.GetAt(simulatedDeformationData.Count);

            simulatedDeformationData.Add(deformationData);
            DeformMesh(deformationData.localDeformPosition, 
                deformationData.hammerRadius, 
                deformationData.hammerStrength, 
                deformationData.hammerSmoothing, 
                deformationData.currentSwordHeat);
            
            return true;
        }

        if (!state.paintData.isDisposed && simulatedPaintData.Count < state.paintData.Count)
        {
            var paintData = state.paintData[simulatedPaintData.Count];
                
            simulatedPaintData.Add(paintData);
            PaintVertexColors(paintData.sharpnessDecrease, paintData.localPaintPosition, paintData.whetstoneRadius);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing; the state changes only through the Register methods.
    /// </summary>
    protected override void Simulate(ref State state, float delta) { }

    /// <summary>
    /// Works in two passes. The first pushes vertices near the hit away from an edge point. The
    /// second smooths the affected non-joint vertices toward their neighbors. Both passes touch
    /// only vertices with red above 0.1.
    /// </summary>
    public void DeformMesh(Vector3 point, float radius, float strength, float smoothing, float currentSwordHeat)
    {
        // Center point
        var centerPoint = new Vector3(point.x, point.y, centeredHeight);
        
        // Distance from center to edge
        var distance = Mathf.Abs(point.z - centerPoint.z);

        for (var i = 0; i < this.vertices.Length; i++)
        {
            var localVertex = this.vertices[i];
            var worldVertex = transform.TransformPoint(localVertex);
            
            // The side is chosen by comparing world y with the center point. Vertices above use
            // the edge point at +distance, vertices below use the one at -distance.
            var isVertexAboveCenter = transform.TransformPoint(localVertex).y > transform.TransformPoint(centerPoint).y;
            var worldCenterPoint = transform.TransformPoint(centerPoint);
            
            var centerPointToRightEdgePoint = new Vector3(point.x, point.y, centeredHeight + distance);
            var centerPointToLeftEdgePoint = new Vector3(point.x, point.y, centeredHeight - distance);

            var vertexToEdgePointDistance = Vector3.Distance(localVertex, centerPointToLeftEdgePoint);
            var worldEdgePoint = transform.TransformPoint(centerPointToLeftEdgePoint);

            if (isVertexAboveCenter)
            {
                vertexToEdgePointDistance = Vector3.Distance(localVertex, centerPointToRightEdgePoint);
                worldEdgePoint = transform.TransformPoint(centerPointToRightEdgePoint);
            }
            
            var isJointArea = vertexColors[i].b < 0.1f;
            
            // Check the distance between hit point and current vertex.
            if (vertexToEdgePointDistance <= radius)
            {
                // Example: radius 0.5, distance 0.25, heat 1 and strength 0.1 give (1 - 0.5) * 1 *
                // 0.1 = 0.05 world units.
                var distFalloff = (1f - Mathf.Clamp01(vertexToEdgePointDistance / radius)) * currentSwordHeat * strength;
                var worldVertexDir = worldEdgePoint - worldVertex;
                
                // Negating the direction to the edge point pushes the vertex away from it. The
                // vertical part is cut to a fifth, and joint vertices get 20% more horizontal
                // push.
                var worldVertexOffset = -worldVertexDir.normalized * distFalloff;
                
                worldVertexOffset.y *= 0.2f;
                
                if (isJointArea)
                {
                    worldVertexOffset.x *= 1.2f;
                    worldVertexOffset.z *= 1.2f;
                }
                
                worldVertex += worldVertexOffset;

                // Stops non-joint vertices from crossing within MinBladeThickness of the center
                // plane, so the two faces of the blade cannot meet or swap.
                if (isVertexAboveCenter && !isJointArea && worldVertex.y <= worldCenterPoint.y + MinBladeThickness)
                {
                    worldVertex.y = worldCenterPoint.y + MinBladeThickness;
                }
                else if (!isVertexAboveCenter && !isJointArea && worldVertex.y >= worldCenterPoint.y - MinBladeThickness)
                {
                    worldVertex.y = worldCenterPoint.y - MinBladeThickness;
                }   

                localVertex = transform.InverseTransformPoint(worldVertex);
                
                var isPaintedThisFrame = vertexColors[i].r > 0.1f;
                
                if (isPaintedThisFrame)
                {
                    // Moves the vertex only by its red weight. A red of 0.5 moves it halfway to
                    // the new position. Joint vertices are then snapped back onto the center plane
                    // in z.
                    vertices[i] = Vector3.Lerp(vertices[i], localVertex, vertexColors[i].r);

                    if (isJointArea)
                    {
                        vertices[i].z = centeredHeight;
                    }
                }
            }
        }
       
        var maxAddedHeight = 20f;

        for (var i = 0; i < vertices.Length; i++)
        {
            var vertex = vertices[i];
            var worldCenterPoint = transform.TransformPoint(centerPoint);
            
            // World y gap between the hit point and the center point. After subtracting 0.02, it
            // is clamped and multiplied by 20. A gap of 0.05 gives 0.6, and any gap of 0.02 or
            // less gives 0, which disables smoothing.
            var deltaYMoveFloat = Mathf.Abs(transform.TransformPoint(point).y - worldCenterPoint.y);
            
            var isPaintedThisFrame = vertexColors[i].r > 0.1f;
            
            var distanceToCenter = Vector3.Distance(vertex, centerPoint);
            var extendedRadius = radius * 1f;
            
            if (distanceToCenter <= extendedRadius && isPaintedThisFrame)
            {
                var isJointArea = vertexColors[i].b < 0.1f;

                if (!isJointArea)
                {
                    var falloff = 1f - Mathf.Clamp01(distanceToCenter / extendedRadius);
                    
                    var deltaYStrength = Mathf.Clamp01(deltaYMoveFloat - 0.020f) * maxAddedHeight;
                    
                    var smoothed = VertexOperations.GetSmoothedVertex(i, neighborTriangles, vertices);
                    // The smoothing weight is the product of red, distance falloff, heat and
                    // deltaYStrength, clamped to 0..1 and scaled by the hammer smoothing.
                    var blend = Vector3.Lerp(vertices[i], smoothed, smoothing * Mathf.Clamp01(vertexColors[i].r * falloff * currentSwordHeat * deltaYStrength));

                    // x and y move only halfway toward the blended point, while z takes the
                    // blended value fully.
                    var x = Mathf.Lerp(vertices[i].x, blend.x, 0.5f);
                    var y = Mathf.Lerp(vertices[i].y, blend.y, 0.5f);
                    vertices[i] = new Vector3(x, y, blend.z);
                }
                else if (isJointArea)
                {
                    vertices[i].z = centeredHeight;
                }
            }
        }
        
        RecalculateMesh();
    }

    /// <summary>
    /// Has two modes. A nonzero sharpnessDecrease lowers green on every vertex whose green is above
    /// 0.1, clamped at 0. Otherwise it is a grind: vertices within radius of the local point that
    /// are deformable and have sharpness above 0.7 get green set to 1. Sharpness uses the normals
    /// from the last RecalculateMesh.
    /// </summary>
    public void PaintVertexColors(float sharpnessDecrease, Vector3 point, float radius)
    {
        for (var i = 0; i < vertices.Length; i++)
        {
            if (sharpnessDecrease != 0)
            {
                if (vertexColors[i].g > 0.1f)
                {
                    vertexColors[i].g -= sharpnessDecrease;
                    vertexColors[i].g = Mathf.Clamp01(vertexColors[i].g);
                }
            }
            else if (Vector3.Distance(vertices[i], point) <= radius)
            {
                var sharpness = VertexOperations.GetVertexSharpness(i, neighborTriangles, normals);

                // Apply sharpness boost
                if (vertexColors[i].r > 0.1f && sharpness > 0.7f)
                {
                    vertexColors[i].g = 1f; // boosted areas!!!
                }
            }
        }
        
        RecalculateMesh();
    }
    
    private void RecalculateMesh()
    {
        // Normals are read back after recalculation so later sharpness tests see the edited shape.
        mesh.vertices = vertices;
        mesh.colors = vertexColors;
        mesh.RecalculateNormals();
        normals = mesh.normals;
        
        // Clearing sharedMesh before assigning the same mesh again makes the collider take it up
        // anew with the moved vertices.
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = mesh;
        meshFilter.sharedMesh = mesh;
        
        UpdateBoxCollider(mesh.bounds);
    }

    /// <summary>
    /// Both logs start empty in lists taken from the pool.
    /// </summary>
    protected override State GetInitialState()
    {
        return new State()
        {
            deformationData = DisposableList<DeformationData>.Create(),
            paintData = DisposableList<PaintData>.Create()
        };
    }

    /// <summary>
    /// One hammer blow in the sword's local space. PurrEquals compares every field exactly.
    /// </summary>
    public struct DeformationData : IPackedAuto
    {
        public Vector3 localDeformPosition;
        public float hammerRadius;
        public float hammerStrength;
        public float hammerSmoothing;
        public float currentSwordHeat;
        
        public DeformationData(Vector3 localDeformPosition, float hammerRadius, float hammerStrength, float hammerSmoothing, float currentSwordHeat)
        {
            this.localDeformPosition = localDeformPosition;
            this.hammerRadius = hammerRadius;
            this.hammerStrength = hammerStrength;
            this.hammerSmoothing = hammerSmoothing;
            this.currentSwordHeat = currentSwordHeat;
        }

        public bool PurrEquals(DeformationData other)
        {
            if (other.localDeformPosition != localDeformPosition) return false;
            if (other.hammerRadius != hammerRadius) return false;
            if (other.hammerStrength != hammerStrength) return false;
            if (other.hammerSmoothing != hammerSmoothing) return false;
            if (other.currentSwordHeat != currentSwordHeat) return false;
            return true;
        }
    }
    
    /// <summary>
    /// A sharpnessDecrease of 0 marks a grind, and any other value marks dulling.
    /// </summary>
    public struct PaintData : IPackedAuto
    {
        public float sharpnessDecrease;
        public Vector3 localPaintPosition;
        public float whetstoneRadius;
        
        public PaintData(Vector3 localPaintPosition, float whetstoneRadius)
        {
            sharpnessDecrease = 0;
            this.localPaintPosition = localPaintPosition;
            this.whetstoneRadius = whetstoneRadius;
        }
        
        public PaintData(float sharpnessDecrease)
        {
            this.sharpnessDecrease = sharpnessDecrease;
            localPaintPosition = Vector3.zero;
            whetstoneRadius = 0;
        }

        public bool PurrEquals(PaintData other)
        {
            if (other.sharpnessDecrease != sharpnessDecrease) return false;
            if (other.localPaintPosition != localPaintPosition) return false;
            if (other.whetstoneRadius != whetstoneRadius) return false;
            return true;
        }
    }

    /// <summary>
    /// Holds two append-only logs. Add, Negate and Scale all return a unchanged, so no blending
    /// between states takes place.
    /// </summary>
    public struct State : IPredictedData<State>
    {
        public DisposableList<DeformationData> deformationData;
        public DisposableList<PaintData> paintData;
        
        /// <summary>
        /// Releases both pooled lists. TryUpdateMesh checks isDisposed before reading them.
        /// </summary>
        public void Dispose()
        {
            deformationData.Dispose();
            paintData.Dispose();
        }
        
        public State Add(State a, State b)
        {
            return a;
        }

        public State Negate(State a)
        {
            return a;
        }

        public State Scale(State a, float b)
        {
            return a;
        }

        public bool PurrEquals(State other)
        {
            if (!PurrEquality<DisposableList<DeformationData>>.Equals(other.deformationData, deformationData)) return false;
            if (!PurrEquality<DisposableList<PaintData>>.Equals(other.paintData, paintData)) return false;
            return true;
        }

        /// <summary>
        /// Copies both lists into the duplicate, so the two states do not share list storage.
        /// </summary>
        public State Duplicate()
        {
            var duplicate = this;
            duplicate.deformationData = PurrCopy<DisposableList<DeformationData>>.Duplicate(ref deformationData);
            duplicate.paintData = PurrCopy<DisposableList<PaintData>>.Duplicate(ref paintData);
            return duplicate;
        }
    }

}
