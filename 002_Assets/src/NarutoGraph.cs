/*
 * Draws a radar chart as a coloured mesh. One corner per value is spaced evenly on the unit
 * circle, clockwise from the top, and a matching inner corner is scaled by that value. A dark fan
 * covers the full polygon and a lighter fan covers the value polygon, both with vertex colours.
 * Awake ensures a MeshFilter and MeshRenderer exist before Rebuild uses them. Start rebuilds from
 * the stored values, and setting rebuild triggers another Rebuild on the next Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class NarutoGraph : MonoBehaviour
{
    public bool rebuild;
    public float[] values;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    
    private List<Color> colors = new List<Color>();
    private List<Vector2> corners = new List<Vector2>();
    private List<Vector2> innerCorners = new List<Vector2>();
    private List<int> triangles = new List<int>();
    private List<Vector3> vertices = new List<Vector3>();

    public List<Vector2> Corners
    {
        get { return corners; }
    }

    public List<Vector2> InnerCorners
    {
        get { return innerCorners; }
    }

    public static NarutoGraph Create(IList<float> values)
    {
        var g = new GameObject("NarutoGraph");
        // AddComponent runs Awake immediately, so the mesh filter exists before Rebuild is called.
        var graph = g.AddComponent<NarutoGraph>();
        graph.Rebuild(values);
        return graph;
    }

    public void Rebuild(IList<float> values)
    {
        // Copies the values so that Start and Update can rebuild from them later.
        this.values = values.ToArray();
        int valuesCount = values.Count;

        corners.Clear();
        innerCorners.Clear();
        vertices.Clear();
        triangles.Clear();
        colors.Clear();

        // Fewer than three values produce an empty mesh.
        if (valuesCount >= 3)
        {
            float alpha = (Mathf.PI*2)/valuesCount;
            for (var index = 0; index != valuesCount; index++)
            {
                float angle = index*alpha;
                // Angle 0 gives (0, 1) at the top, and growing angles move right, so corners go
                // clockwise; with 4 values they sit at top, right, bottom and left.
                var corner = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)).normalized;
                corners.Add(corner);
                // Maps each value to a radius of 0.1 to 1: value 0 gives 0.1, 0.5 gives 0.55 and 1
                // gives 1.
                innerCorners.Add(corner*(values[index]*0.9f + 0.1f));
            }

            // draw mesh
            Color background = new Color(0, 0, 0, 0.5f);
            Color foreground = new Color(1, 1, 1, 0.5f);
            for (int index = 0; index != valuesCount; index++)
            {
                // Each sector is a centre-to-edge triangle, with the modulo joining the last
                // corner back to the first. The two fans sit at different depths.
                DrawTriangle(Vector2.zero, corners[index], corners[(index + 1)%valuesCount], 0.2f, background, background, background);
                DrawTriangle(Vector2.zero, innerCorners[index], innerCorners[(index + 1)%valuesCount], 0.1f, foreground, foreground, foreground);
            }
        }


        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.colors = colors.ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        
        // Destroys the previous mesh before assigning the new one, so repeated rebuilds do not
        // pile up meshes.
        Destroy(meshFilter.sharedMesh);
        meshFilter.sharedMesh = mesh;
    }

    private void Awake()
    {
        meshFilter = gameObject.GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        meshRenderer.sharedMaterial = new Material(Shader.Find("ColorShader"));
    }

    private void DrawTriangle(Vector2 a, Vector2 b, Vector2 c, float z, Color colorA, Color colorB, Color colorC)
    {
        // Every triangle gets three vertices of its own, so vertices, triangle indices and colours
        // stay in step from the starting count.
        int index = vertices.Count;
        vertices.Add(new Vector3(a.x, a.y, z));
        vertices.Add(new Vector3(b.x, b.y, z));
        vertices.Add(new Vector3(c.x, c.y, z));
        triangles.Add(index);
        triangles.Add(index + 1);
        triangles.Add(index + 2);
        colors.Add(colorA);
        colors.Add(colorB);
        colors.Add(colorC);
    }

    private void Start()
    {
        Rebuild(values);
    }

    private void Update()
    {
        if (rebuild)
        {
            Rebuild(values);
            rebuild = false;
        }
    }
}
