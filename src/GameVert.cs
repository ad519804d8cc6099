using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One point of the planet's grid. It stands for every mesh index at its position and holds the
/// height, brush and fluids of that point.
/// </summary>
public class GameVert : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int height;
    public Brush brush;
    public float ao = 1;
    public float seed;
    public float polarity;
    public bool mouseOver;
    public int vert;
    public List<int> verts = new List<int>();
    public List<GameTriangle> gameTriangles = new List<GameTriangle>();
    public List<int[]> pixels = new List<int[]>();
    public Dictionary<FluidSystem, FluidVert> fluidVerts = new Dictionary<FluidSystem, FluidVert>();

    public class FluidVert
    {
        public Vector3 flow;
        public float amount;
    }

    /// <summary>
    /// Puts the vert on its mesh vertex, turned so that its up is the vertex normal.
    /// </summary>
    public void Setup()
    {
        Mesh mesh = GetComponentInParent<TileManager>().mesh;
        transform.localPosition = mesh.vertices[vert];
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, mesh.normals[vert]);
        seed = (float)new System.Random(vert).NextDouble();
    }

    private int CornerOf(GameTriangle gameTriangle)
    {
        return System.Array.IndexOf(gameTriangle.GetGameVerts(), this);
    }

    /// <summary>
    /// Orders the triangles round the vert, so that each one's predecessor shares the edge from
    /// this vert to its previous corner.
    /// </summary>
    public void SortTriangles()
    {
        List<GameTriangle> sorted = new List<GameTriangle>();
        GameTriangle current = gameTriangles[0];
        while (current != null && !sorted.Contains(current))
        {
            sorted.Add(current);
            // The next triangle shares the edge from this vert to the current one's next corner.
            GameVert next = current.GetGameVerts()[(CornerOf(current) + 1) % 3];
            GameTriangle previous = current;
            current = gameTriangles.Find(t => t != previous && t.GetGameVerts().Contains(next));
        }
        gameTriangles = sorted.Concat(gameTriangles.Except(sorted)).ToList();
    }

    public void UpdateFlow()
    {
        foreach (FluidVert fluidVert in fluidVerts.Values)
        {
            fluidVert.flow = Vector3.zero;
        }
    }

    /// <summary>
    /// Puts the vert back as Setup left it.
    /// </summary>
    public void ClearVert()
    {
        height = 0;
        mouseOver = false;
        foreach (FluidVert fluidVert in fluidVerts.Values)
        {
            fluidVert.flow = Vector3.zero;
            fluidVert.amount = 1;
        }
    }

    private List<GameVert> Neighbours()
    {
        return gameTriangles.SelectMany(t => t.GetGameVerts()).Distinct().Where(v => v != this).ToList();
    }

    private void CalculateAo()
    {
        List<GameVert> neighbours = Neighbours();
        ao = 1 - (float)neighbours.Count(v => v.height > height) / neighbours.Count;
    }

    /// <summary>
    /// Works out the ao of this vert and its neighbours again after a change of height or brush.
    /// </summary>
    public void UpdateVert()
    {
        CalculateAo();
        foreach (GameVert neighbour in Neighbours())
        {
            neighbour.CalculateAo();
        }
    }

    /// <summary>
    /// The verts a brush of the chosen size reaches from here: one more ring of neighbours for
    /// each size above 1.
    /// </summary>
    private List<GameVert> Reach()
    {
        List<GameVert> reach = new List<GameVert> { this };
        for (int i = 1; i < FindObjectOfType<BrushSet>().size; i++)
        {
            reach = reach.Concat(reach.SelectMany(v => v.Neighbours())).Distinct().ToList();
        }
        return reach;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponentInParent<Planet>().hoverVert = this;
        foreach (GameVert gameVert in Reach())
        {
            gameVert.mouseOver = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        foreach (GameVert gameVert in Reach())
        {
            gameVert.mouseOver = false;
        }
        Planet planet = GetComponentInParent<Planet>();
        if (planet.hoverVert == this)
        {
            planet.hoverVert = null;
        }
    }
}
