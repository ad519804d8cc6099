/*
 * Runs the game without a window. Main builds the scene, runs one frame, then reads commands from
 * the file named by the first argument or from standard input. Run splits each line into words and
 * hands them to Apply, which sets the scripted Input fields or calls event handlers directly. Run
 * then runs one frame after each command that returns true. A malformed command prints a line
 * beginning with "?" and reading goes on; hovered carries the pointed-at vert from one command to
 * the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Does the engine's part for the game: builds the scene, runs the frames and hands the typed
/// input to them, one command a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// The vert last sent OnPointerEnter, so the next hover can send it OnPointerExit first.
    /// </summary>
    static GameVert hovered;

    public static int Main(string[] args)
    {
        GameScene.Build();
        // One frame before any input, so the scene's objects have started.
        Engine.RunFrame();
        using (var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
        {
            Run(input);
        }
        return 0;
    }

    public static void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // RemoveEmptyEntries makes runs of spaces count as one.
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                // The last argument is the trimmed text after the command word with its inner
                // spaces kept, so "click Planet 240" can name an object whose name has spaces.
                if (Apply(words[0], words.Skip(1).ToArray(), line.Trim().Substring(words[0].Length).Trim())) Engine.RunFrame();
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // These come from bad numbers, unknown key names, unknown commands and missing
                // arguments; the line is echoed and no frame runs.
                Console.WriteLine("? " + line.Trim() + ": " + e.Message);
            }
            catch (Exception e)
            {
                // As the engine's event system does, a failing handler is logged.
                Debug.LogException(e);
            }
        }
    }

    static GameObject Find(string name)
    {
        // First object whose name matches exactly, or null.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    static Planet CurrentPlanet()
    {
        return UnityEngine.Object.FindObjectOfType<PlanetMaster>().currentPlanet.GetComponent<Planet>();
    }

    // Applies one command; true when a frame is to run after it.
    static bool Apply(string command, string[] args, string rest)
    {
        switch (command)
        {
            case "key":
                // Each word must be a KeyCode name, matched case-sensitively by Enum.Parse.
                foreach (var key in args) Input.keysUp.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
                return true;
            case "frames":
                // Runs n - 1 frames because Run adds one more: "frames 3" gives 2 here plus 1
                // after; 1 or less gives just the one.
                for (int i = int.Parse(args[0]); i > 1; i--) Engine.RunFrame();
                return true;
            case "click":
                var go = Find(rest);
                if (go == null) throw new ArgumentException("no object named " + rest);
                // Calls every click handler on the object, such as BrushSize.
                foreach (var handler in go.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(new PointerEventData());
                return true;
            case "hover":
                var verts = CurrentPlanet().GetComponent<TileManager>().gameVerts;
                var vert = verts[int.Parse(args[0])];
                // The old vert exits first, clearing its ring of highlights, before the new ring
                // is set; verts shared by both rings end up highlighted.
                if (hovered != null) hovered.OnPointerExit(new PointerEventData());
                hovered = vert;
                vert.OnPointerEnter(new PointerEventData());
                return true;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(args[0]), float.Parse(args[1]), 0);
                return true;
            case "press":
                Input.buttonsDown.Add(int.Parse(args[0]));
                return true;
            case "release":
                Input.buttonsUp.Add(int.Parse(args[0]));
                return true;
            case "scroll":
                Input.mouseScrollDelta = new Vector2(0, float.Parse(args[0]));
                return true;
            case "alt":
                // Any word other than "on" releases the key.
                if (args[0] == "on") Input.keysHeld.Add("left alt");
                else Input.keysHeld.Remove("left alt");
                return true;
            case "look":
                Look();
                // look only prints, so no frame follows it.
                return false;
        }
        // Reported by Run as a "?" line.
        throw new ArgumentException("unknown command");
    }

    /// <summary>
    /// Prints what the screen would show, a fact a line.
    /// </summary>
    static void Look()
    {
        Console.WriteLine("camera: " + Camera.main.transform.position);
        foreach (var set in UnityEngine.Object.FindObjectsOfType<UiButtonSet>())
        {
            var on = set.uiButtons.FirstOrDefault(b => b.on);
            Console.WriteLine(set.name + ": " + (on == null ? "none" : on.name));
        }
        var brushSet = UnityEngine.Object.FindObjectOfType<BrushSet>();
        Console.WriteLine("brush: " + (brushSet.brush == null ? "none" : brushSet.brush.name) + ", size " + brushSet.size);
        var planet = CurrentPlanet();
        var tileManager = planet.GetComponent<TileManager>();
        // Distinct, because one GameVert stands for every mesh index at its position; the printed
        // line contrasts mesh vertices with distinct verts.
        var gameVerts = tileManager.gameVerts.Distinct().ToArray();
        Console.WriteLine("planet: " + tileManager.mesh.vertexCount + " vertices, " + gameVerts.Length + " verts, hover "
            + (planet.hoverVert == null ? "none" : "" + planet.hoverVert.vert) + ", highlighted " + gameVerts.Count(v => v.mouseOver));
        Console.WriteLine("quality: " + (planet.hq ? "high" : "low") + ", clouds " + planet.GetComponentsInChildren<Cloud>().Length);
        // Only the mesh filters named "Combined mesh" count as terrain.
        var terrain = planet.GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Combined mesh").ToArray();
        Console.WriteLine("terrain: " + terrain.Length + " meshes, " + terrain.Sum(f => f.sharedMesh.vertexCount) + " vertices");
    }
}
