/*
 * Builds a UI copy of a mesh once at start, colouring each triangle's corners red, green and blue,
 * and hands the vertices to this object's CanvasRenderer with the given material.
 */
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


        Color[] colors = { Color.red, Color.green, Color.blue };

        List<UIVertex> vertices = new List<UIVertex>();
        for (int j = 0; j<mesh.triangles.Length; j += 3) // loop over triangles in UI mesh
        {

            UIVertex[] corners = new UIVertex[3];
            for (int i = 0; i < 3; i++) // loop over vertices in triangle
            {
                int index = mesh.triangles[j + i];
                corners[i] = new UIVertex();
                corners[i].position = mesh.vertices[index];
                corners[i].normal = mesh.normals[index];
                corners[i].color = colors[i];
            }

            // CanvasRenderer.SetVertices reads vertices in groups of four as quads, so repeating
            // the first corner makes a quad with one zero-area half that draws just this triangle.
            vertices.Add(corners[0]);
            vertices.AddRange(corners);
        }

        CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
        canvasRenderer.Clear();
        canvasRenderer.SetMaterial(pMat, null);

        canvasRenderer.SetVertices(vertices);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
