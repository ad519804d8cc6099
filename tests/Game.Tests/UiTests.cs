/*
 * Drives the built scene as a player would: it calls click handlers directly, writes mouse
 * positions, buttons, scroll and keys into the static Input fields one frame at a time, and
 * changes the screen size. Each test builds a fresh scene. The tests check planet swapping, the
 * quality toggle, button sets, camera controls, the mouse button states, the blog button, the UI
 * planet mesh, the objects that follow the camera and the sun's blend with zoom. Find and Click
 * look objects up by name and take the first match.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static TestScene;
using Object = UnityEngine.Object;

public class UiTests
{
    static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().First(t => t.name == name).gameObject;

    static void Click(string name)
    {
        // Calls every click handler on the object directly with an empty event, so no raycast or
        // event system is involved.
        foreach (var h in Find(name).GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
    }

    static Planet Shown() => Object.FindObjectOfType<PlanetMaster>().currentPlanet.GetComponent<Planet>();

    // One frame with the mouse at (x, y).
    static void Mouse(float x, float y, int down = -1, int up = -1)
    {
        // A pressed or released button is added only when down or up is 0 or more; then one frame
        // runs.
        Input.mousePosition = new Vector3(x, y, 0);
        if (down >= 0) Input.buttonsDown.Add(down);
        if (up >= 0) Input.buttonsUp.Add(up);
        Frames(1);
    }

    static void Drag(int b, float y, float dx, float dy)
    {
        // Presses b on the first of six frames stepping from x 640 by dx and dy each, then
        // releases on a seventh frame at the end point. With dx 40 the cursor ends at 840.
        for (int i = 0; i <= 5; i++) Mouse(640 + i * dx, y + i * dy, i == 0 ? b : -1);
        Mouse(640 + 5 * dx, y + 5 * dy, -1, b);
    }

    /// <summary>A size button swaps the planet, rig and labels.</summary>
    [Fact]
    public void PlanetSizeSwapsThePlanet()
    {
        var old = TestScene.Build().gameObject;
        Click("Planet 960");
        // The swap lands on the next frame, after which the old planet compares equal to null as
        // destroyed.
        Frames(1);
        Assert.True(old == null);
        Assert.Equal(960, Shown().GetComponent<MeshFilter>().sharedMesh.vertexCount);
        // The camera sits three levels under the shown planet, so the rig moved with it.
        Assert.Same(Shown().transform, Camera.main.transform.parent.parent.parent);
        Assert.Equal(new[] { 1f, 0.2f }, new[] { "Planet 960", "Planet 240" }.Select(n => Find(n).GetComponentInChildren<Text>().color.a));
    }

    /// <summary>The quality button switches every setting.</summary>
    [Fact]
    public void QualitySwitchesEverySetting()
    {
        TestScene.Build();
        var p = Shown();
        var q = Find("Quality");
        // The scene starts in high quality, so the first click turns it off and the second turns
        // it back on.
        foreach (bool hq in new[] { false, true })
        {
            Click("Quality");
            Frames(2);
            Assert.Equal(new object[] { hq ? "on" : "off", hq ? 1.2f : 0.8f, hq ? LightShadows.Soft : LightShadows.None, hq ? p.cloudCount : 0 },
                new object[] { q.GetComponent<Image>().sprite.name, q.GetComponent<AudioSource>().played.Last().Value, Object.FindObjectOfType<Light>().shadows, p.GetComponentsInChildren<Cloud>().Length });
            Assert.All(new[] { Find("Screen").GetComponent<MeshRenderer>().enabled, Camera.main.GetComponent<Antialiasing>().enabled, Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled,
                p.GetComponentInChildren<Atmosphere>().GetComponent<MeshRenderer>().enabled, p.GetComponent<TileManager>().hq, p.hq }, on => Assert.Equal(hq, on));
        }
        // A third click leaves quality off for the flow colour check.
        Click("Quality");
        foreach (var m in new[] { p.waterFlow, p.cloudFlow }.Select(f => f.GetComponent<MeshFilter>().sharedMesh))
        {
            // The fixed flow in tangent space, into 0..1: green along the normal.
            Assert.All(m.colors.Zip(m.normals), x => Assert.True(Mathf.Abs(x.First.g - 0.5f - 0.1f * Vector3.Dot(x.Second, Vector3.one)) < 1e-4f && x.First.a == 1));
        }
    }

    /// <summary>The quality button acts on the planet shown.</summary>
    [Fact]
    public void QualityActsOnTheNewPlanet()
    {
        TestScene.Build();
        Click("Planet 960");
        Frames(1);
        Click("Quality");
        Frames(1);
        Assert.Equal((false, 0), (Shown().hq, Shown().GetComponentsInChildren<Cloud>().Length));
    }

    /// <summary>Stacking, selection, pitch, marker, colours.</summary>
    [Fact]
    public void ButtonSetSelectsOne()
    {
        TestScene.Build();
        var set = Find("Brushes").GetComponent<UiButtonSet>();
        // The five buttons stack 110 apart, centred on zero.
        Assert.Equal(new[] { -220f, -110, 0, 110, 220 }, set.uiButtons.Select(b => ((RectTransform)b.transform).anchoredPosition3D.y));
        foreach (var b in set.uiButtons)
        {
            Click(b.name);
            Assert.Equal(new[] { b }, set.uiButtons.Where(u => u.on));
        }
        Assert.Same(set.uiButtons.Last().transform, set.marker.transform.parent);
        var pitch = set.GetComponent<AudioSource>().played.Select(x => x.Value).ToArray();
        // Each click lowers the pitch by 0.2 and the third click plays at 1, so the five clicks
        // run from 1.4 down to 0.6.
        Assert.All(pitch.Skip(1).Zip(pitch, (a, b) => a - b), step => Assert.Equal(-0.2f, step, 4));
        Assert.Equal(1f, pitch[2], 4);
        var marker = (RectTransform)set.marker.transform;
        float d = marker.anchoredPosition3D.magnitude;
        var image = set.uiButtons.Last().GetComponent<Image>();
        Frames(1);
        // One frame after the last click, the marker, which started more than 100 from its origin,
        // has covered at least a tenth of the way back, and the button is still reddish. After 50
        // more frames it is home and green.
        Assert.True(d > 100 && marker.anchoredPosition3D.magnitude < d * 0.9f && image.color.g < 0.5f && image.color.r > 0.5f);
        Frames(50);
        Assert.True(marker.anchoredPosition3D.magnitude < 0.01f && image.color.g > 0.99f);
    }

    /// <summary>Scroll, drag, alt-drag move the camera.</summary>
    [Fact]
    public void MouseMovesTheCamera()
    {
        TestScene.Build();
        var cam = Camera.main.transform;
        // A pan keeps the clicked point, here at height 1, under the cursor.
        cam.GetComponent<InputHandler>().MMB.start3dPos = Vector3.up;
        // Returns where the ray through screen point (x, 200) meets the plane y = 1, which lies at
        // distance (1 - origin.y) / direction.y along the ray.
        System.Func<float, Vector3> under = x => { var r = Camera.main.ScreenPointToRay(new Vector3(x, 200, 0)); return r.GetPoint((1 - r.origin.y) / r.direction.y); };
        var picked = under(640);
        // A button 2 drag of 200 pixels must keep the picked point under the cursor, now at x 840.
        Drag(2, 200, 40, 0);
        Assert.True(Vector3.Distance(picked, under(840)) < 1e-3f);
        float distance = cam.position.magnitude;
        Input.mouseScrollDelta = new Vector2(0, 1);
        Mouse(640, 360);
        Frames(20);
        // One scroll notch, eased over the frames, brings the camera to five sixths of its
        // distance.
        Assert.Equal(distance * 5 / 6, cam.position.magnitude, 2);
        foreach (int b in new[] { 0, 2 })
        {
            float x = cam.position.x;
            Drag(b, 200, 40, 0);
            Assert.True(cam.position.x < x - 1);
        }
        // With alt held, a button 0 drag orbits at a fixed distance, and a downward button 1 drag
        // zooms in to below 70% of the distance.
        Input.keysHeld.Add("left alt");
        var p = cam.position;
        Drag(0, 360, 10, 10);
        Assert.True(Mathf.Abs(p.magnitude - cam.position.magnitude) < 1e-3f && Vector3.Distance(p, cam.position) > 1);
        Drag(1, 360, 0, -10);
        Assert.True(cam.position.magnitude < p.magnitude * 0.7f);
    }

    /// <summary>Click, hold and drag states.</summary>
    [Fact]
    public void ClickHoldAndDragStates()
    {
        TestScene.Build();
        var lmb = Camera.main.GetComponent<InputHandler>().LMB;
        // A press and release gives a click; pressing again within it enters limbo and ends the
        // click.
        Mouse(100, 100, 0);
        Mouse(100, 100, -1, 0);
        Assert.True(lmb.click.on && lmb.click.start);
        Mouse(100, 100, 0);
        Assert.True(lmb.limbo.on && lmb.click.end);
        Frames(30);
        Assert.True(lmb.hold.on);
        // A move of 10 pixels (6, 8) stays a hold, while 10.6 pixels (7, 8) becomes a drag, so the
        // threshold lies between the two.
        Mouse(106, 108);
        Assert.True(lmb.hold.on);
        Mouse(107, 108);
        Assert.True(lmb.drag.on);
        Mouse(107, 108, -1, 0);
        Assert.True(lmb.idle.on);
    }

    /// <summary>The blog button opens the page.</summary>
    [Fact]
    public void BlogOpensThePage()
    {
        TestScene.Build();
        string log = "";
        // Collects every log message during the click, so the assert also proves that only one
        // message was logged.
        Application.LogCallback keep = (m, st, t) => log += m;
        Application.logMessageReceived += keep;
        Click("Blog");
        Application.logMessageReceived -= keep;
        Assert.Equal("ExternalEval: window.open('http://www.author-blog.example','_blank')", log);
    }

    /// <summary>Four coloured UI vertices a triangle.</summary>
    [Fact]
    public void UiPlanetFillsTheCanvas()
    {
        TestScene.Build();
        var ui = Find("UiPlanet").GetComponent<UiPlanet>();
        var c = ui.GetComponent<CanvasRenderer>();
        Assert.Same(ui.pMat, c.material);
        // Each mesh triangle becomes four UI vertices, coloured red, red, green and blue, in mesh
        // order.
        var rgb = new[] { Color.red, Color.red, Color.green, Color.blue };
        Assert.Equal(Enumerable.Repeat(rgb, ui.mesh.triangles.Length / 3).SelectMany(x => x), c.vertices.Select(x => x.color));
    }

    /// <summary>Billboard, sky, moon and water camera follow.</summary>
    [Fact]
    public void SkyMoonAndWaterCamera()
    {
        var planet = TestScene.Build().transform;
        var moon = Find("Moon").transform;
        // Moving the planet off the origin shows that the new sky follows it.
        planet.position = new Vector3(1, 2, 3);
        var sky = new GameObject("Sky").AddComponent<SkyBox>();
        var cam = Camera.main.transform;
        cam.rotation = Quaternion.Euler(10, 20, 0);
        Frames(50);
        Assert.True(Find("SunQuad").transform.rotation == cam.rotation);
        Assert.Equal(planet.position, sky.transform.position);
        // 51 frames of 0.02 s at 20 and 5 degrees a second.
        Assert.Equal(20.4f, Quaternion.Angle(Quaternion.identity, moon.localRotation), 1);
        Assert.Equal(5.1f, Quaternion.Angle(Quaternion.identity, moon.parent.localRotation), 1);
        var water = Find("Water Camera").GetComponent<Camera>();
        Assert.Equal(cam.localPosition, water.transform.localPosition);
        // The water camera renders at a third of the screen size.
        Assert.Equal((Screen.width / 3, Screen.height / 3), (water.targetTexture.width, water.targetTexture.height));
        // A resize frees the old texture.
        var texture = water.targetTexture;
        (Screen.width, Screen.height) = (960, 540);
        // One frame at 960 by 540 replaces the texture: the old one is destroyed and the new one
        // is 960 / 3 = 320 wide.
        Frames(1);
        (Screen.width, Screen.height) = (1280, 720);
        Assert.True(texture == null && water.targetTexture.width == 320);
    }

    /// <summary>Zoom 0 from three radii out, 1 at the surface; the sun blends by it.</summary>
    [Fact]
    public void SunBlendsWithTheZoom()
    {
        TestScene.Build();
        var cam = Camera.main.GetComponent<EventCamera>();
        // GameCamera is disabled so that the positions set below are not moved before the zoom is
        // read.
        cam.GetComponent<GameCamera>().enabled = false;
        var far = Find("SunDummy").transform.rotation = Quaternion.Euler(0, 30, 0);
        var rest = Quaternion.LookRotation(new Vector3(-40, -20, 30));
        // Zoom is 0 at a distance of 12 and beyond, 1 at 4 and nearer, and 0.5 at 8, halfway
        // between.
        foreach (var (z, e) in new[] { (20f, 0f), (12f, 0f), (8f, 0.5f), (4f, 1f), (2f, 1f) })
        {
            cam.transform.localPosition = new Vector3(0, 0, -z);
            Frames(2);
            Assert.Equal(e, cam.zoomInterpolator, 2);
            // The sun turns from the dummy's rotation toward the fixed rest rotation by exactly
            // the zoom.
            Assert.True(Object.FindObjectOfType<Sun>().transform.rotation == Quaternion.Lerp(far, rest, e));
        }
    }
}
