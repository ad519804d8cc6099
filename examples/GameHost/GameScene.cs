/*
 * Assembles the game's object hierarchy in code: inactive prefabs for ground, walls, grid verts,
 * clouds and the planet, and roots for the brush, size and planet-size button sets, the camera
 * rig, sun, sky, moon and screen UI. Each object made by Root starts inactive and is listed in
 * roots. Build switches them all on together only after their fields are set. The prefab holder
 * stays inactive, so the planet and its parts wake only in copies. PlanetMesh supplies the
 * planet's geometry, while Module and Modules make the flat triangle pieces that the module
 * dealers hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds in code what the engine's scene would hold, with placeholder art.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Holder for every prefab; objects hung under it by Module and Build stay asleep while it is
    /// inactive.
    /// </summary>
    static GameObject prefabs;
    /// <summary>
    /// Roots made since the last Build; Build clears this list, then walks it once to activate
    /// them.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// A root object, inactive until the scene is built, so that it wakes with its fields set.
    /// </summary>
    static GameObject Root(string name, bool rect = false)
    {
        // rect gives the object a RectTransform, for UI objects under the screen and button sets.
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    /// <summary>
    /// A child takes its active state from its parent, so a child of an inactive root or of prefabs
    /// stays asleep with it.
    /// </summary>
    static GameObject Child(string name, GameObject parent, bool rect = false)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Runs setup on the new component before returning it, so fields are filled in one expression
    /// and calls can chain, as in Add&lt;Atmosphere&gt;().gameObject.
    /// </summary>
    static T Add<T>(this GameObject go, Action<T> setup = null) where T : Component
    {
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    /// <summary>
    /// A geodesic sphere: an icosahedron subdivided, a vertex of its own for each triangle corner.
    /// </summary>
    public static Mesh PlanetMesh(int subdivisions, float radius)
    {
        // p is the golden ratio; the twelve points are the corners of an icosahedron, with
        // coordinates 0, ±1 and ±p in cyclic order.
        float p = (1 + Mathf.Sqrt(5)) / 2;
        var v = new List<Vector3>
        {
            new Vector3(-1, p, 0), new Vector3(1, p, 0), new Vector3(-1, -p, 0), new Vector3(1, -p, 0),
            new Vector3(0, -1, p), new Vector3(0, 1, p), new Vector3(0, -1, -p), new Vector3(0, 1, -p),
            new Vector3(p, 0, -1), new Vector3(p, 0, 1), new Vector3(-p, 0, -1), new Vector3(-p, 0, 1),
        };
        var faces = new List<int[]>();
        // Twenty faces, as index triples into v.
        int[] ico = { 0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11, 1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8,
            3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9, 4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1 };
        for (int i = 0; i < ico.Length; i += 3) faces.Add(new[] { ico[i], ico[i + 1], ico[i + 2] });
        // Each pass splits every face into four: 20 faces become 80, then 320.
        for (int s = 0; s < subdivisions; s++)
        {
            var next = new List<int[]>();
            // mids is rebuilt each pass, so within a pass the two faces on an edge share its
            // midpoint.
            var mids = new Dictionary<long, int>();
            Func<int, int, int> mid = (a, b) =>
            {
                // Ordering by min and max gives (a, b) and (b, a) the same key, so an edge gets
                // one midpoint whichever face reaches it first.
                long key = Math.Min(a, b) * 100000L + Math.Max(a, b);
                if (!mids.ContainsKey(key))
                {
                    mids[key] = v.Count;
                    // Midpoints are not pushed out to the sphere here; all points are normalized
                    // only at the end, so later passes average points that lie inside it.
                    v.Add((v[a] + v[b]) * 0.5f);
                }
                return mids[key];
            };
            foreach (var f in faces)
            {
                // The three corner triangles keep the winding of f, and the fourth joins the three
                // midpoints.
                int ab = mid(f[0], f[1]), bc = mid(f[1], f[2]), ca = mid(f[2], f[0]);
                next.Add(new[] { f[0], ab, ca });
                next.Add(new[] { f[1], bc, ab });
                next.Add(new[] { f[2], ca, bc });
                next.Add(new[] { ab, bc, ca });
            }
            faces = next;
        }
        // Flattening the faces makes each corner its own vertex: 1 subdivision gives 80 faces and
        // 240 corners, 2 gives 320 and 960. The unit positions double as normals.
        var corners = faces.SelectMany(f => f).Select(i => v[i].normalized).ToArray();
        var mesh = new Mesh();
        mesh.vertices = corners.Select(n => n * radius).ToArray();
        mesh.normals = corners;
        // The tangent is perpendicular to the normal; within 0.99 of a pole it crosses with right
        // instead of up, because up nearly parallel to the normal would give a near-zero cross
        // product.
        mesh.tangents = corners.Select(n => (Vector4)Vector3.Normalize(Vector3.Cross(Mathf.Abs(n.y) > 0.99f ? Vector3.right : Vector3.up, n))).ToArray();
        // u maps the longitude atan2(x, z) from -π..π to 0..1, v maps y from -1..1 to 0..1; for n
        // = (0, 0, 1) both come out 0.5.
        mesh.uv = corners.Select(n => new Vector2(Mathf.Atan2(n.x, n.z) / (2 * Mathf.PI) + 0.5f, n.y * 0.5f + 0.5f)).ToArray();
        // The corners already come three to a face, so the index list is just 0 to n-1.
        mesh.triangles = Enumerable.Range(0, corners.Length).ToArray();
        // The name carries the vertex count, for example "planet_240".
        mesh.name = "planet_" + mesh.vertexCount;
        return mesh;
    }

    /// <summary>
    /// A placeholder module: one flat triangle in GameTriangle's module space, each corner raised
    /// or lowered by its own rise.
    /// </summary>
    static GameObject Module(string name, int[] types, Material material, Func<int, float> rise)
    {
        // Placed under prefabs so it stays inactive.
        var go = Child(name, prefabs);
        go.Add<Module>(m => m.moduleInfo = new Module.ModuleInfo { types = types, height = 1 });
        var mesh = new Mesh();
        // Unit vectors 120° apart; scaled by √3/3 they give a triangle of side 1 centred on the
        // origin: the first two directions lie √3 apart, and √3 · √3/3 = 1.
        var directions = new[] { new Vector3(-0.8660254f, 0, 0.5f), new Vector3(0, 0, -1), new Vector3(0.8660254f, 0, 0.5f) };
        // Corner k is lifted by the rise of its type; with the ground's rise (t - 1) * 0.25, types
        // 0, 1 and 2 give -0.25, 0 and 0.25.
        mesh.vertices = Enumerable.Range(0, 3).Select(k => directions[k] * (Mathf.Sqrt(3) / 3) + Vector3.up * rise(types[k])).ToArray();
        // The normals stay straight up even when corners are raised, so the shading is flat.
        mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
        mesh.triangles = new[] { 0, 1, 2 };
        go.Add<MeshFilter>(f => f.sharedMesh = mesh);
        go.Add<MeshRenderer>(r => r.sharedMaterial = material);
        return go;
    }

    /// <summary>
    /// One module for each pattern of the given corner types, up to turning, but for all 0.
    /// </summary>
    static GameObject[] Modules(string name, int[] typeSet, Material material, Func<int, float> rise)
    {
        var modules = new List<GameObject>();
        // seen holds all three turnings of each pattern added, so a pattern met again in another
        // turning is skipped.
        var seen = new HashSet<string>();
        foreach (int a in typeSet) foreach (int b in typeSet) foreach (int c in typeSet)
        {
            // The key joins the digits, so it tells patterns apart only while types are single
            // digits. With non-negative types the zero sum is only the all-zero pattern. Types {0,
            // 1, 2} give 10 modules from 27 triples; {0, 2} give 002, 022 and 222.
            if (a + b + c == 0 || !seen.Add("" + a + b + c)) continue;
            seen.Add("" + b + c + a);
            seen.Add("" + c + a + b);
            // Named by the first turning met, for example "Ground001".
            modules.Add(Module(name + a + b + c, new[] { a, b, c }, material, rise));
        }
        return modules.ToArray();
    }

    /// <summary>
    /// The HeightMaterial goes on the dealer object and links to the ModuleDealer found there, so
    /// that ModuleDealer must already be added, as Build does before each call.
    /// </summary>
    static HeightMaterial HeightMaterial(GameObject dealer, int[] ints, int middle)
    {
        return dealer.Add<HeightMaterial>(h =>
        {
            h.moduleDealer = dealer.GetComponent<ModuleDealer>();
            h.types = new[] { new HeightMaterial.Ints { ints = ints, middle = middle } };
        });
    }

    /// <summary>
    /// Returns the component T, not the object; UiButton and Image follow it on the same child.
    /// </summary>
    static T Button<T>(string name, GameObject set, Action<T> setup = null) where T : Component
    {
        var go = Child(name, set, true);
        var c = go.Add(setup);
        go.Add<UiButton>();
        go.Add<Image>();
        return c;
    }

    static UiButtonSet ButtonSet(GameObject go, AudioClip clip)
    {
        // The marker child is made before the UiButtonSet, so setup can fill the set's marker at
        // once.
        var marker = Child("Marker", go, true);
        return go.Add<UiButtonSet>(s => { s.marker = marker; s.clip = clip; s.spacing = 10; });
    }

    /// <summary>
    /// Builds the scene and wakes it; with the mod, the EvleLia object comes last.
    /// </summary>
    public static void Build(bool withMod = true)
    {
        // Resetting the engine and clearing roots let Build run again from scratch; roots of an
        // earlier build would otherwise be activated a second time.
        Engine.Reset();
        roots.Clear();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // One clip serves every button set and the quality toggle's audio.
        var clip = new AudioClip { name = "click" };
        var land = new Material(Shader.Find("Custom/Land"));
        var wall = new Material(Shader.Find("Custom/Wall"));
        var fluid = new Material(Shader.Find("Custom/Fluid"));

        // Ground: a corner below the level is 0, at it 1, above it 2; the module follows it.
        var ground = Child("Ground", prefabs);
        // Ten ground modules, from corner types 0 to 2, lowered, level or raised by 0.25.
        var groundDealer = ground.Add<ModuleDealer>(d => d.modules = Modules("Ground", new[] { 0, 1, 2 }, land, t => (t - 1) * 0.25f));
        groundDealer.heightMaterial = HeightMaterial(ground, new[] { 0, 1, 2 }, 1);
        // Walls stand on the corners of the Walls brush (2); two such corners of a triangle, with
        // another triangle across their edge, make a bridge (3).
        var walls = Child("Walls", prefabs);
        // Three wall patterns at a flat 0.1, plus the Bridge module at 0.2, whose types 3, 0, 3
        // match the "303" entry below.
        var wallDealer = walls.Add<ModuleDealer>(d => d.modules = Modules("Wall", new[] { 0, 2 }, wall, t => 0.1f)
            .Concat(new[] { Module("Bridge", new[] { 3, 0, 3 }, wall, t => 0.2f) }).ToArray());
        wallDealer.heightMaterial = HeightMaterial(walls, new[] { 0 }, 0);
        // A second HeightMaterial on the walls object, also linked to the wall dealer; only the
        // Walls brush carries it.
        var wallMaterial = HeightMaterial(walls, new[] { 0, 2, 2 }, 1);
        walls.Add<BridgeMaterial>(b => { b.perp = new[] { 2 }; b.opp = new[] { 0 }; b.bridges = new[] { "303" }; b.bridgeDealer = wallDealer; });

        var brushes = Root("Brushes", true);
        brushes.Add<BrushSet>();
        ButtonSet(brushes, clip);
        Brush sand = null;
        // Five brushes; this order is their order in the button set.
        foreach (var name in new[] { "Sand", "Djungle", "Ice", "Walls", "Land" })
        {
            var brush = Button<Brush>(name, brushes, b =>
            {
                // The Walls brush paints both the ground and the wall material; the others paint
                // only ground.
                b.heightMaterials = name == "Walls" ? new[] { groundDealer.heightMaterial, wallMaterial } : new[] { groundDealer.heightMaterial };
                b.nullifyModuleDealers = new ModuleDealer[0];
                b.heightOffset = name == "Ice" ? 0.1f : 0;
            });
            brush.gameObject.Add<Button>().onClick.AddListener(brush.Clicked);
            // sand keeps the first brush made, "Sand", which the vert prefab below takes as its
            // starting brush.
            sand = sand ?? brush;
        }
        var sizes = Root("Sizes", true);
        ButtonSet(sizes, clip);
        // Sizes 1 to 3; GameVert.Reach adds one ring of neighbours for each size above 1.
        for (int i = 1; i <= 3; i++)
        {
            int size = i;
            Button<BrushSize>("Size " + i, sizes, s => s.size = size);
        }

        // The planet prefab, inactive as PlanetSize expects.
        var vert = Child("Vert", prefabs);
        // The prefab vert starts disabled and painted with the Sand brush.
        vert.Add<GameVert>(g => { g.enabled = false; g.brush = sand; });
        var cloud = Child("Cloud", prefabs);
        cloud.Add<Cloud>();
        var planet = Child("Planet", prefabs);
        planet.SetActive(false);
        planet.Add<MeshFilter>();
        planet.Add<MeshRenderer>(r => r.sharedMaterial = land);
        var water = Child("Water", planet);
        var clouds = Child("Clouds", planet);
        foreach (var f in new[] { water, clouds })
        {
            f.Add<MeshFilter>();
            f.Add<MeshRenderer>(r => r.sharedMaterial = fluid);
            // Water and clouds get the same fluid setup, with maxHeight 3.
            f.Add<FluidSystem>(s => { s.updateMesh = true; s.maxHeight = 3; });
        }
        Child("Atmosphere", planet).Add<Atmosphere>().gameObject.Add<MeshRenderer>();
        // The order matters: cubes[0], [1] and [2] feed cubeAo, cubeLand and cubeClick below.
        var cubes = new[] { "CubeAo", "CubeLand", "CubeClick" }.Select(n => Child(n, planet)).ToArray();
        foreach (var c in cubes) c.Add<MeshFilter>();
        Child("Foliage", planet).Add<FoliageBouncer>();
        planet.Add<TileManager>(t =>
        {
            t.sourceVert = vert;
            t.water = water;
            t.meshesToCopy = new[] { water, clouds };
            t.cubeAo = cubes[0].Add<CubeMesh>();
            t.cubeLand = cubes[1].Add<CubeMesh>();
            t.cubeClick = cubes[2].Add<CubeMesh>();
        });
        planet.Add<TerrainGenerator>();
        planet.Add<Planet>(p =>
        {
            p.cloud = cloud;
            p.cloudCount = 8;
            p.waterFlow = water.GetComponent<FluidSystem>();
            p.cloudFlow = clouds.GetComponent<FluidSystem>();
        });

        // One subdivision at radius 4, so 240 corners; the same mesh is used for the first planet
        // and the UiPlanet preview.
        var small = PlanetMesh(1, 4);
        var master = Root("PlanetSizes", true);
        master.Add<PlanetMaster>();
        ButtonSet(master, clip);
        // Two buttons, named by vertex count: "Planet 240" and "Planet 960".
        foreach (var mesh in new[] { small, PlanetMesh(2, 4) })
        {
            var button = Child("Planet " + mesh.vertexCount, master, true);
            Child("Label", button, true).Add<Text>();
            var size = button.Add<PlanetSize>(s => { s.planet = planet; s.mesh = mesh; });
            button.Add<UiButton>();
            button.Add<Image>();
            button.Add<Button>().onClick.AddListener(size.ClickedThough);
        }

        // The camera rig; the sun's dummy turns with the camera.
        var rig = Root("CameraRig");
        var pivot = Child("Pivot", rig);
        // The camera sits 6 up and 10 back from the pivot, facing the origin.
        var main = Child("Main Camera", pivot);
        // The tag lets Camera.main find this camera, which Program.Look relies on.
        main.tag = "MainCamera";
        main.transform.localPosition = new Vector3(0, 6, -10);
        main.transform.LookAt(Vector3.zero);
        var camera = main.Add<Camera>();
        var input = main.Add<InputHandler>();
        main.Add<GameCamera>(g => g.myInput = input);
        var eventCamera = main.Add<EventCamera>();
        main.Add<Antialiasing>();
        main.Add<VignetteAndChromaticAberration>();
        var waterCamera = Child("Water Camera", pivot);
        waterCamera.Add<Camera>();
        var quad = Child("Water Quad", waterCamera);
        quad.Add<MeshRenderer>();
        // The water camera gets the main camera as ParentCamera and renders onto the quad under
        // it.
        waterCamera.Add<WaterCamera>(w => { w.ParentCamera = camera; w.WaterMaterial = new Material(Shader.Find("Custom/WaterReflection")); w.WaterQuad = quad; });
        var sunDummy = Child("SunDummy", pivot);

        var sun = Root("Sun");
        var sunQuad = Child("SunQuad", sun);
        sunQuad.transform.position = new Vector3(40, 20, -30);
        sunQuad.Add<SunBillboard>();
        var light = sun.Add<Light>();
        sun.Add<Sun>(s => { s.sunDummy = sunDummy.transform; s.sunQuad = sunQuad.transform; });
        Root("SkyBox").Add<SkyBox>();
        var moon = Child("Moon", Root("MoonPivot"));
        // The moon sits 20 units from its pivot, turning at 20 and orbiting at 5.
        moon.transform.localPosition = new Vector3(0, 0, 20);
        moon.Add<Moon>(m => { m.rotationSpeed = 20; m.orbitSpeed = 5; });

        var screen = Root("Screen", true);
        var quality = Child("Quality", screen, true);
        quality.Add<AudioSource>(a => a.clip = clip);
        quality.Add<Image>();
        var ui = Child("UiPlanet", screen, true);
        ui.Add<CanvasRenderer>();
        ui.Add<UiPlanet>(u => { u.mesh = small; u.pMat = land; });
        Child("Blog", screen, true).Add<UiBlog>();
        // This renderer is handed to UiQuality below.
        var screenRenderer = screen.Add<MeshRenderer>();

        // Roots wake here in creation order: Brushes, Sizes, PlanetSizes, CameraRig, Sun, SkyBox,
        // MoonPivot, Screen.
        foreach (var root in roots) root.SetActive(true);

        // The first planet, made as PlanetSize makes one.
        var first = UnityEngine.Object.Instantiate(planet);
        master.GetComponent<PlanetMaster>().currentPlanet = first;
        // The copy gets its own instance of the mesh, apart from the one held by UiPlanet and the
        // size button.
        first.GetComponent<MeshFilter>().mesh = UnityEngine.Object.Instantiate(small);
        first.SetActive(true);
        // SetPlanet parents the camera's grandparent, the rig, to the planet, so the camera moves
        // with it.
        eventCamera.SetPlanet(first);
        // Added last because it needs the first planet and the sun's light.
        quality.Add<UiQuality>(q =>
        {
            q.planet = first;
            q.renderers = new Renderer[] { screenRenderer };
            q.lights = new[] { light };
            q.on = new Sprite { name = "on" };
            q.off = new Sprite { name = "off" };
        });

        // EvleLia is made after the activation loop, so it is switched on separately and wakes
        // after everything else.
        if (withMod)
        {
            Root("EvleLia").Add<EvleLia.EvleLia>().gameObject.SetActive(true);
        }
    }
}
