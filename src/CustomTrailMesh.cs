/*
 * Draws a ribbon mesh trailing behind a target. Start lays out resolution points spread apart
 * along the forward direction and builds a strip mesh from them. Each Update pins the first point
 * to the object and eases every later point toward its predecessor plus one spread step, then
 * rewrites the vertices. LateUpdate either pins the object to target plus offset or, once airborne
 * or detached, drifts it forward along world z at the player's follow speed.
 */
using UnityEngine;

public class CustomTrailMesh : MonoBehaviour
{

    public Transform target;
    public Vector3 offset;

    public int resolution;
    public float spread;
    public float lagTime;

    public float width;

    private Vector3[] lineSegmentPositions;
    private Vector3[] lineSegmentVelocities;
    private Vector3 facingDirection;
    private MeshFilter mf;

    private Mesh mesh;

    private bool detached = false;

    public Player player;

    public bool grounded;

    public LayerMask groundLayer;


    /// <summary>
    /// Makes two vertices per point, width apart either side along world x, with upward normals,
    /// and joins each neighbouring pair with two triangles. For 3 points there are vertices 0 to 5
    /// and triangles (0,1,2), (2,1,3), (2,3,4), (4,3,5); at j=4, 4+3 exceeds 6 and the loop stops.
    /// </summary>
    void CreateMesh(Vector3[] positions)
    {
        mf = GetComponent<MeshFilter>();


        mesh = new Mesh();
        mf.mesh = mesh;

        Vector3 vert = Vector3.right * width;

        System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector3> normals = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector2> uv = new System.Collections.Generic.List<Vector2>();
        System.Collections.Generic.List<int> triangles = new System.Collections.Generic.List<int>();

        for (int i = 0; i < positions.Length; i++)
        {

            vertices.Add(positions[i] - vert);
            normals.Add(Vector3.up);

            vertices.Add(positions[i] + vert);
            normals.Add(Vector3.up);
        }

        int j = 0;
        while (j < vertices.Count)
        {

            if (j + 3 <= vertices.Count)
            {

                triangles.Add(j);
                triangles.Add(j + 1);
                triangles.Add(j + 2);

                triangles.Add(j + 2);
                triangles.Add(j + 1);
                triangles.Add(j + 3);

                j += 2;
            }
            else
            {
                break;
            }

        }

        // u is 0 on the left edge and 1 on the right; v is the left vertex's z, so the texture
        // runs along world z.
        for (int i = 0; i < vertices.Count; i += 2)
        {
            Vector3 v = vertices[i];
            uv.Add(new Vector2(0f, v.z));
            uv.Add(new Vector2(1f, v.z));
        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();


        // A fixed 10000-unit box, set after the triangles, keeps the renderer from culling the
        // trail as later vertex rewrites move it.
        mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 10000f);
        mesh.MarkDynamic();

    }

    void LateUpdate()
    {
        if (grounded && !detached)
        {
            transform.position = target.position + offset;
        }
        else
        {
            transform.position += Vector3.forward * Time.deltaTime * player.FollowSpeed();
        }
    }

    /// <summary>
    /// Once set, LateUpdate stops following the target and only drifts forward.
    /// </summary>
    private void PlayerController_PlayerDied()
    {
        detached = true;
    }

    void SetMeshVertices(Vector3[] positions)
    {

        Vector3 vert = Vector3.right * width;

        System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();

        for (int i = 0; i < positions.Length; i++)
        {

            // Points are in world space, so the object's position is subtracted to place the
            // vertices relative to it.
            vertices.Add(positions[i] - vert - transform.position);
            vertices.Add(positions[i] + vert - transform.position);
        }

        mesh.vertices = vertices.ToArray();
    }


    void Start()
    {
        // A resolution of 0 gives empty arrays and a mesh with no vertices.
        lineSegmentPositions = new Vector3[resolution];
        lineSegmentVelocities = new Vector3[resolution];
        facingDirection = transform.forward;

        for (int i = 0; i < lineSegmentPositions.Length; i++)
        {
            lineSegmentPositions[i] = new Vector3();
            lineSegmentVelocities[i] = new Vector3();

            if (i != 0)
            {
                // Point i starts i times spread ahead along the object's forward direction.
                lineSegmentPositions[i] = transform.position + facingDirection * (spread * i);
            }
            else
            {
                lineSegmentPositions[i] = transform.position;
            }
        }

        CreateMesh(lineSegmentPositions);

    }

    void Update()
    {
        facingDirection = transform.forward;

        for (int i = 0; i < lineSegmentPositions.Length; i++)
        {
            if (i != 0)
            {
                // The Lerp factor is deltaTime times 20: at 60 fps about 0.33, so a point covers a
                // third of the way each frame; below 20 fps Lerp clamps it to 1 and the point
                // snaps.
                lineSegmentPositions[i] = Vector3.Lerp(lineSegmentPositions[i], (lineSegmentPositions[i - 1]) + (facingDirection * spread), Time.deltaTime * 20);
            }
            else
            {
                lineSegmentPositions[i] = transform.position;
            }

            SetMeshVertices(lineSegmentPositions);
        }

    }
}
