/*
 * Exercises single components on their own: the foliage spring under the built planet, the
 * deformer that fits a unit tile onto three points, the debug dump strings and the ambient
 * occlusion formula. Most tests build their objects by hand, so only the foliage test needs the
 * scene and its frames.
 */
using System.Linq;
using System.Text;
using EvleLia;
using UnityEngine;
using Xunit;

public class ToolTests
{
    /// <summary>Pushed by at most maxAngle, springs back.</summary>
    [Fact]
    public void FoliageBounces()
    {
        var f = TestScene.Build().GetComponentInChildren<FoliageBouncer>();
        // A 40 degree push is expected to be clamped to maxAngle.
        f.ApplyAngle(Quaternion.Euler(0, 0, 40));
        float pushed = Quaternion.Angle(Quaternion.identity, f.transform.localRotation);
        Assert.Equal(f.maxAngle, pushed, 2);
        TestScene.Frames(60);
        Assert.True(Quaternion.Angle(Quaternion.identity, f.transform.localRotation) < pushed / 10);
        // Under a turned planet it stays at rest.
        f.transform.parent.rotation = Quaternion.Euler(30, 0, 0);
        TestScene.Frames(5);
        Assert.True(Quaternion.Angle(Quaternion.identity, f.transform.localRotation) < pushed / 10);
    }

    /// <summary>A unit tile fitted onto three points.</summary>
    [Fact]
    public void TileDeformerFitsTheTile()
    {
        var t = new[] { "G", "P", "C", "O" }.Select(n => new GameObject(n).transform).ToArray();
        // Chains G, P, C and O by parenting each to the one before, matching the deformer's
        // grandParent, parent, child and offset.
        for (int i = 1; i < 4; i++) t[i].SetParent(t[i - 1]);
        var d = t[0].gameObject.AddComponent<TileDeformer>();
        (d.grandParent, d.parent, d.child, d.offset) = (t[0], t[1], t[2], t[3]);
        var p = new[] { new Vector3(1, 2, 3), new Vector3(4, 2, 3.5f), new Vector3(1.5f, 2, 6) };
        d.updateDeform(p);
        // The module's corners, round the origin.
        float h = Mathf.Sqrt(3) / 6;
        var c = new[] { new Vector3(0.5f, 0, -h), new Vector3(0, 0, 2 * h), new Vector3(-0.5f, 0, -h) };
        // Each corner mapped through offset's local-to-world matrix must land on its own point,
        // p[i] for c[i], within 1e-3.
        Assert.All(Enumerable.Range(0, 3), i => Assert.True(Vector3.Distance(p[i], d.offset.localToWorldMatrix.MultiplyPoint3x4(c[i])) < 1e-3f));
    }

    /// <summary>The debug dump strings.</summary>
    [Fact]
    public void ToolsDumpStrings()
    {
        string Join<T>(string d, params T[] a) => new StringBuilder().AppendJoinedArray(d, a).ToString();
        // Arrays come out bracketed, an empty one prints [], and a null element prints as null.
        Assert.Equal(new[] { "[1, 2]", "[]", "[a;null]" }, new[] { Join(", ", 1, 2), Join<int>(", "), Join(";", "a", null) });
        var go = new GameObject("X");
        go.SetActive(false);
        var tm = go.AddComponent<TileMaterial>();
        (tm.centerHeight, tm.hasHeight, tm.myType) = (1.5f, true, 3);
        var vm = go.AddComponent<VertMaterial>();
        vm.type = 2;
        var hm = go.AddComponent<HeightMaterial>();
        hm.types = new[] { new HeightMaterial.Ints { ints = new[] { 0, 1 }, middle = 1 } };
        var bs = go.AddComponent<BrushSize>();
        bs.size = 2;
        var ps = go.AddComponent<PlanetSize>();
        ps.mesh = new Mesh { name = "m", vertices = new Vector3[3] };
        Assert.Equal("centerHeight: 1.5, hasHeight: True, isTriangle: True, myType: 3", tm.DumpTileMaterial());
        Assert.Equal("VertMaterial X (type: 2)", vm.DumpVertMaterial());
        Assert.Equal("HeightMaterial X (types: [{ ints: [0, 1]; middle: 1}])", hm.DumpHeightMaterial());
        Assert.Equal("X (BrushSize, size: 2)", bs.DumpBrushSize());
        // The unset planet and toEnable print as empty; the mesh shows its name, type and vertex
        // count.
        Assert.Equal("X (PlanetSize, mesh: m (UnityEngine.Mesh) (vertexCount = 3), planet: , toEnable: )", ps.DumpPlanetSize());
    }

    /// <summary>AO by height above ground and vert ao.</summary>
    [Fact]
    public void CalculateAo()
    {
        var v = new GameObject("V").AddComponent<GameVert>();
        v.brush = v.gameObject.AddComponent<Brush>();
        (v.height, v.brush.heightOffset) = (2, 0.5f);
        // Ground at 2 * 0.25 + 0.5 = 1; 0.125 below or above it: height factor 0.25 or 0.75.
        var ao = new[] { 0.875f, 1, 1.125f }.Select(y => GameTriangle.CalculateAo(y, 0, v)).ToList();
        v.ao = 0.5f;
        ao.Add(GameTriangle.CalculateAo(1, 0, v));
        // The squares are compared, rounded to four places. The last case shows that the square
        // scales with the vert's ao: 0.75 times 0.5 gives 0.375.
        Assert.Equal(new[] { 0.375f, 0.75f, 0.875f, 0.375f }, ao.Select(a => System.MathF.Round(a * a * 1e4f) / 1e4f));
    }
}
