using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiPlanet : MonoBehaviour
{
    public Material pMat;

    public Mesh mesh;

    // Use this for initialization
    void Start()
    {


        GameObject g = gameObject; // self

        Color[] c = { Color.red, Color.green, Color.blue };

        // Each triangle goes in as four vertices with its first corner doubled, so 12 triangle
        // indices give 16 vertices, always a multiple of four.
        List<UIVertex> v = new List<UIVertex>();
        for (int j = 0; j<mesh.triangles.Length; j += 3) // loop over triangles in UI mesh
        {

            bool h = true;

            UIVertex[] p = new UIVertex[3];
            for (int i = 0; i < 3; i++) // loop over vertices in triangle
            {
                int x = mesh.triangles[j + i];
                p[i] = new UIVertex();
                p[i].position = mesh.vertices[x];
                p[i].normal = mesh.normals[x];
                // Corners are colored red, green and blue by their place in the triangle.
                p[i].color = c[i];
            }

            if (h)
            {
                v.Add(p[0]);
                v.AddRange(p);
            }
        }

        CanvasRenderer d = g.GetComponent<CanvasRenderer>();
        d.Clear();
        d.SetMaterial(pMat, null);

        d.SetVertices(v);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
