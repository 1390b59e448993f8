/*
 * Builds a flat ribbon mesh when draw is called: resolution vertex pairs step back along negative
 * z and narrow towards the tail, and the renderer takes the colour of the shape setPreShape last
 * stored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's still preview of a mesh trail: a ribbon behind the ball, coloured by shape.
/// </summary>
public class Trail : MonoBehaviour {
    public Texture[] texture;
    public Color[] colors = new Color[4] {
        new Color(1f, 0f, 0f, 1f),
        new Color(0f, 0.96f, 1f, 1f),
        new Color(1f, 0.81f, 0f, 1f),
        new Color(1f, 0f, 0.52f, 1f)
    };
    public int resolution = 10;
    public float length = 6f;
    public float width = 0.4f;
    private Shape shape;

    public void setPreShape(Shape shape) {
        this.shape = shape;
    }

    public void draw() {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        for (int i = 0; i < resolution; i++) {
            // The ribbon narrows towards its tail.
            float w = width * (resolution - i) / resolution;
            // Rows sit length/(resolution-1) apart, so resolution must be at least 2; with 10 and
            // 6 the last row lies at z -6 with half-width 0.04.
            vertices.Add(new Vector3(-w, 0, -length * i / (resolution - 1)));
            vertices.Add(new Vector3(w, 0, -length * i / (resolution - 1)));
            if (i > 0) {
                // Two triangles per step join rows i-1 and i.
                triangles.AddRange(new int[] { 2 * i - 2, 2 * i - 1, 2 * i, 2 * i, 2 * i - 1, 2 * i + 1 });
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshRenderer>().material.color = colors[(int)shape];
    }
}
