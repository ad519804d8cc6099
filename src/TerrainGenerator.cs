using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Works through the queued verts and triangles once a frame, then the bridge partners queued for
/// the late pass.
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    public List<GameVert> vertsToUpdate = new List<GameVert>();
    public List<GameTriangle> trianglesToUpdate = new List<GameTriangle>();
    public List<GameTriangle> trianglesToLateUpdate = new List<GameTriangle>();
    public bool late;

    void Start()
    {
        // A new planet builds all of its terrain.
        TileManager tileManager = GetComponent<TileManager>();
        vertsToUpdate.AddRange(tileManager.gameVerts.Distinct());
        trianglesToUpdate.AddRange(tileManager.gameTriangles);
    }

    void Update()
    {
        // Each list is emptied before it is worked through, so a failing entry is not tried again.
        List<GameVert> verts = vertsToUpdate.Distinct().ToList();
        vertsToUpdate.Clear();
        foreach (GameVert vert in verts)
        {
            vert.UpdateVert();
        }
        List<GameTriangle> triangles = trianglesToUpdate.Distinct().ToList();
        trianglesToUpdate.Clear();
        foreach (GameTriangle triangle in triangles)
        {
            triangle.UpdateTriangle();
        }
        late = true;
        triangles = trianglesToLateUpdate.Distinct().ToList();
        trianglesToLateUpdate.Clear();
        foreach (GameTriangle triangle in triangles)
        {
            triangle.UpdateTriangle();
        }
        late = false;
    }
}
