using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// For relating to common operations on vertices of meshes.
/// </summary>
public class VertexOperations {
    /// <summary>
    /// Gets the connected vertices to each other via triangle.
    /// </summary>
    /// <param name="triangles">The mesh's triangles.</param>
    /// <param name="vertices">The mesh's vertices.</param>
    public static Dictionary<int, List<int>> GetTriangleNeighbors(int[] triangles, Vector3[] vertices) {
        // Matching is by vertex position, not index. Split vertices at seams share the same
        // neighbors. This is a full pass over the triangles for every vertex.
        Dictionary<int, List<int>> triangleNeighbors = new Dictionary<int, List<int>>();

        // Loop over verts to connect
        for (int i = 0; i < vertices.Length; i++) {
            // Every vertex gets a key, so keys are exactly 0..vertices.Length-1.
            triangleNeighbors[i] = new List<int>();

            // Loop over triangles and determine which vertex is connected to what's needed
            for (int j = 0; j < triangles.Length; j += 3) {
                int vertex1 = triangles[j];
                int vertex2 = triangles[j + 1];
                int vertex3 = triangles[j + 2];

                // These checks are independent. Unity's Vector3 == is approximate, and a triangle
                // with repeated positions adds entries more than once. Neighbors shared by several
                // triangles appear repeatedly.
                if (vertices[vertex1] == vertices[i]) {
                    triangleNeighbors[i].Add(vertex2);
                    triangleNeighbors[i].Add(vertex3);
                }

                if (vertices[vertex2] == vertices[i]) {
                    triangleNeighbors[i].Add(vertex1);
                    triangleNeighbors[i].Add(vertex3);
                }

                if (vertices[vertex3] == vertices[i]) {
                    triangleNeighbors[i].Add(vertex1);
                    triangleNeighbors[i].Add(vertex2);
                }
            }
        }

        return triangleNeighbors;
    }

    /// <summary>
    /// Gets a vertex that is smoothed between each connected neighbor.
    /// </summary>
    /// <param name="vertexIndex">The index to search for.</param>
    /// <param name="triangleNeightbors">The Triangle Neighbors to use. (Provided by GetTriangleNeighbors)</param>
    /// <param name="vertices">The vertices to average.</param>
    public static Vector3 GetSmoothedVertex(int vertexIndex, Dictionary<int, List<int>> triangleNeightbors,
        Vector3[] vertices) {
        int count = 0;
        Vector3 smoothedVertex = Vector3.zero;

        // The Count check relies on the contiguous keys from GetTriangleNeighbors. Without
        // neighbors this returns Vector3.zero.
        if (triangleNeightbors.Count > vertexIndex && triangleNeightbors[vertexIndex] != null) {
            // Go through triangles that the vertex is connected to, and average it out
            foreach (int triangleNeighborIndex in triangleNeightbors[vertexIndex]) {
                smoothedVertex += vertices[triangleNeighborIndex];
                count++;
            }

            // Average the result
            if (count > 0)
                smoothedVertex /= count;
        }

        return smoothedVertex;
    }

    /// <summary>
    /// Gets the sharpness of a vertex.
    /// </summary>
    /// <param name="vertexIndex">The vertex index.</param>
    /// <param name="triangleNeighbors">The triangle neighbors. (Provided by GetTriangleNeighbors)</param>
    /// <param name="normals">The normals to average out.</param>
    public static float GetVertexSharpness(int vertexIndex, Dictionary<int, List<int>> triangleNeighbors,
        Vector3[] normals) {
        int count = 0;
        float normalAverage = 0;

        if (triangleNeighbors.Count > vertexIndex && triangleNeighbors[vertexIndex] != null) {
            // Go through each neighbor, and sum them up
            foreach (int triangleNeighborIndex in triangleNeighbors[vertexIndex]) {
                // Angles are in degrees, 0..180, so the result lies between 0 and 3.6. An average
                // of 45° gives 0.9.
                normalAverage += Vector3.Angle(normals[vertexIndex], normals[triangleNeighborIndex]);
                count++;
            }
        }

        // Multiple by 0.02 to keep values within a reasonable range. 
        return count == 0 ? 0 : 0.02f * (normalAverage / count);
    }

    /// <summary>
    /// Gets the size of a vertex.
    /// </summary>
    /// <param name="vertexIndex">The vertex index.</param>
    /// <param name="triangleNeighbors">The triangle neighbors. (Provided by GetTriangleNeighbors)</param>
    /// <param name="vertices">The vertices to measure.</param>
    public static float GetVertexSize(int vertexIndex, Dictionary<int, List<int>> triangleNeighbors, Vector3[] vertices) {
        float area = 0;
        // Uses only the first three neighbor entries, which need not form one mesh triangle. Fewer
        // than three gives 0. Edges (1,0,0) and (0,1,0) give 0.5.
        if (triangleNeighbors.ContainsKey(vertexIndex) && triangleNeighbors[vertexIndex].Count >= 3) {
            // Calculate area of a triangle with two edges around the vertex.
            Vector3 edge1 = vertices[triangleNeighbors[vertexIndex][1]] - vertices[triangleNeighbors[vertexIndex][0]];
            Vector3 edge2 = vertices[triangleNeighbors[vertexIndex][2]] - vertices[triangleNeighbors[vertexIndex][0]];
            area = Vector3.Cross(edge1, edge2).magnitude / 2;
        }

        return area;
    }
}
