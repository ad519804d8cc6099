using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TerrainTests
{
    static GameVert[] Verts(TileManager tileManager)
    {
        return tileManager.gameVerts.Distinct().ToArray();
    }

    /// <summary>
    /// The mod wakes once with its parts; a second EvleLia logs the error and goes.
    /// </summary>
    [Fact]
    public void ModWakesOnce()
    {
        var log = new List<string>();
        Application.LogCallback record = (message, stack, type) => log.Add(message);
        Application.logMessageReceived += record;
        try
        {
            GameScene.Build();
            Assert.True(log.IndexOf("Loaded EvleLia") < log.IndexOf("EvleLia Awakened."));
            Assert.NotNull(Object.FindObjectOfType<EvleLia.KeyboardShortcuts>());
            Assert.NotNull(Object.FindObjectOfType<EvleLia.LoadSaveManager>());
            var second = new GameObject("second");
            second.AddComponent<EvleLia.EvleLia>();
            Assert.Contains(log, m => m.StartsWith("Somehow we ran Awake for EvleLia more than once"));
            Engine.RunFrame();
            Assert.True(second == null);
        }
        finally
        {
            Application.logMessageReceived -= record;
        }
    }

    /// <summary>
    /// One GameVert per vertex position, every triangle and shared edge once, two poles and a
    /// FluidVert per fluid system.
    /// </summary>
    [Fact]
    public void GridIsBuiltFromTheMesh()
    {
        var tileManager = TestScene.Build();
        var positions = tileManager.mesh.vertices;
        var verts = Verts(tileManager);
        Assert.Equal(positions.Distinct().Count(), verts.Length);
        Assert.All(Enumerable.Range(0, positions.Length), i => Assert.Equal(positions[i], tileManager.gameVerts[i].transform.localPosition));
        Assert.Equal(tileManager.mesh.triangles.Length / 3, tileManager.gameTriangles.Length);
        var edges = tileManager.gameEdges.Select(e => new HashSet<GameVert>(e.gameVerts)).ToList();
        Assert.Equal(tileManager.gameTriangles.Length * 3 / 2, edges.Count);
        Assert.All(edges, e => Assert.Single(edges, e.SetEquals));
        Assert.Equal(verts.Max(v => v.transform.localPosition.y), tileManager.poles[0].transform.localPosition.y);
        Assert.Equal(verts.Min(v => v.transform.localPosition.y), tileManager.poles[1].transform.localPosition.y);
        Assert.All(verts, v => Assert.Equal(2, v.fluidVerts.Count));
        // The cubes copy the mesh as Setup sees it, inverted.
        var faces = tileManager.mesh.triangles;
        Assert.Equal(new[] { faces[1], faces[0], faces[2] }, tileManager.cubeAo.GetComponent<MeshFilter>().sharedMesh.triangles.Take(3));
    }

    /// <summary>
    /// SortTriangles: each triangle's predecessor shares the edge from the vert to its previous
    /// corner, and sorting again keeps the order.
    /// </summary>
    [Fact]
    public void TrianglesAreSortedRoundEachVert()
    {
        var tileManager = TestScene.Build();
        foreach (var vert in Verts(tileManager))
        {
            var triangles = vert.gameTriangles.ToList();
            for (int j = 0; j < triangles.Count; j++)
            {
                var corners = triangles[j].GetGameVerts();
                var previous = corners[(Array.IndexOf(corners, vert) + 2) % 3];
                Assert.Contains(previous, triangles[(j - 1 + triangles.Count) % triangles.Count].GetGameVerts());
            }
            vert.SortTriangles();
            Assert.Equal(triangles, vert.gameTriangles);
        }
    }

    /// <summary>
    /// A raised vert rebuilds its triangles into merged meshes whose vertices stand on the
    /// corners at their heights.
    /// </summary>
    [Fact]
    public void TerrainFollowsTheCornerHeights()
    {
        var tileManager = TestScene.Build();
        var vert = tileManager.gameVerts[0];
        vert.height = 1;
        var generator = tileManager.GetComponent<TerrainGenerator>();
        generator.vertsToUpdate.Add(vert);
        generator.trianglesToUpdate.AddRange(vert.gameTriangles);
        Engine.RunFrame();
        var corners = Verts(tileManager).Select(v => v.transform.localPosition + v.transform.up * v.height * 0.25f).ToArray();
        var meshes = tileManager.GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Combined mesh").ToArray();
        Assert.Equal(tileManager.gameTriangles.Length, meshes.Length);
        var raised = meshes.SelectMany(f => f.sharedMesh.vertices).ToArray();
        Assert.Equal(tileManager.gameTriangles.Length * 3 + vert.gameTriangles.Count * 3, raised.Length);
        Assert.All(raised, p => Assert.True(corners.Min(c => Vector3.Distance(c, p)) < 1e-4f));
        Assert.Contains(raised, p => Vector3.Distance(p, corners[Array.IndexOf(Verts(tileManager), vert)]) < 1e-4f);
        // Each corner is coloured by its own weight alone.
        Assert.All(meshes.SelectMany(f => f.sharedMesh.colors), c => Assert.Equal(1, Mathf.Max(c.r, Mathf.Max(c.g, c.b)), 4));
        var neighbour = vert.gameTriangles[0].GetGameVerts().First(v => v != vert);
        Assert.Equal(1, vert.ao);
        Assert.Equal(1 - 1f / neighbour.gameTriangles.Count, neighbour.ao, 4);
    }

    /// <summary>
    /// Two neighbouring triangles whose corners fit the bridge material pair into one bridge,
    /// the late pass rebuilds the partner once, and no other triangle pairs.
    /// </summary>
    [Fact]
    public void NeighboursFittingTheBridgeMaterialFormABridge()
    {
        var tileManager = TestScene.Build();
        var walls = Object.FindObjectsOfType<Brush>().Single(b => b.name == "Walls");
        var edge = tileManager.gameEdges[0];
        foreach (var vert in edge.gameVerts) vert.brush = walls;
        var generator = tileManager.GetComponent<TerrainGenerator>();
        generator.trianglesToUpdate.AddRange(tileManager.gameTriangles);
        Engine.RunFrame();
        var bridged = tileManager.gameTriangles.Where(t => t.bridgeTriangles.Count > 0).ToArray();
        Assert.Equal(2, bridged.Length);
        Assert.All(bridged, t => Assert.Subset(new HashSet<GameVert>(t.GetGameVerts()), new HashSet<GameVert>(edge.gameVerts)));
        Assert.Contains(bridged[1], bridged[0].bridgeTriangles);
        Assert.Contains(bridged[0], bridged[1].bridgeTriangles);
        Assert.Empty(generator.trianglesToLateUpdate);
        Assert.False(generator.late);
    }

    /// <summary>
    /// The flow moves fluid between verts, keeps its total, and the fluid meshes' colours and
    /// uv2 follow the amounts, heights and hover flag.
    /// </summary>
    [Fact]
    public void FluidFlowsAndKeepsItsTotal()
    {
        var tileManager = TestScene.Build();
        var planet = tileManager.GetComponent<Planet>();
        var verts = Verts(tileManager);
        var vert = tileManager.gameVerts[0];
        vert.height = 2;
        vert.mouseOver = true;
        // The meshes are written on even frames, from the amounts the odd frames moved.
        TestScene.Frames(21);
        foreach (var fluid in new[] { planet.waterFlow, planet.cloudFlow })
        {
            Assert.Equal(verts.Length, verts.Sum(v => v.fluidVerts[fluid].amount), 3);
            Assert.Contains(verts, v => Math.Abs(v.fluidVerts[fluid].amount - 1) > 0.01f);
            var mesh = fluid.GetComponent<MeshFilter>().sharedMesh;
            var colors = mesh.colors;
            var uv2 = mesh.uv2;
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                Assert.Equal(tileManager.gameVerts[i].fluidVerts[fluid].amount, colors[i].a, 4);
                Assert.Equal(tileManager.gameVerts[i] == vert ? new Vector2(1, 2 / 3f) : Vector2.zero, uv2[i]);
            }
        }
    }

    /// <summary>
    /// Entering a vert makes it the planet's hoverVert and lights the verts within the brush
    /// size's reach, a ring of neighbours more for each size; leaving clears them.
    /// </summary>
    [Fact]
    public void HoverLightsTheBrushReach()
    {
        var tileManager = TestScene.Build();
        var planet = tileManager.GetComponent<Planet>();
        var vert = tileManager.gameVerts[0];
        var reach = new HashSet<GameVert> { vert };
        for (int size = 1; size <= 3; size++)
        {
            Object.FindObjectOfType<BrushSet>().size = size;
            vert.OnPointerEnter(null);
            Assert.Same(vert, planet.hoverVert);
            Assert.True(reach.SetEquals(Verts(tileManager).Where(v => v.mouseOver)));
            vert.OnPointerExit(null);
            Assert.Null(planet.hoverVert);
            Assert.DoesNotContain(Verts(tileManager), v => v.mouseOver);
            reach.UnionWith(tileManager.gameEdges.Where(e => e.gameVerts.Any(reach.Contains)).SelectMany(e => e.gameVerts).ToList());
        }
    }
}
