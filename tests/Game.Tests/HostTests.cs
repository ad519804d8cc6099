using System.IO;
using System.Linq;
using ConfigParser;
using Xunit;

/// <summary>
/// The mod's shortcuts and save/load, run through the built host, since only one EvleLia can
/// wake in a process.
/// </summary>
public class HostTests
{
    // What each `look` printed, in order.
    static string[] Looks(string output)
    {
        return output.Split("camera: ").Skip(1).ToArray();
    }

    /// <summary>Keys F, G, H, J select Djungle, Ice, Walls, Land and turn its button on.</summary>
    [Fact]
    public void BrushKeysSelectTheirBrush()
    {
        string[] looks = Looks(TestScene.RunHost("key F\nlook\nkey G\nlook\nkey H\nlook\nkey J\nlook\n"));
        string[] names = { "Djungle", "Ice", "Walls", "Land" };
        Assert.Equal(4, looks.Length);
        for (int i = 0; i < 4; i++)
        {
            Assert.Contains("Brushes: " + names[i] + "\n", looks[i]);
            Assert.Contains("brush: " + names[i] + ", size 1\n", looks[i]);
        }
    }

    /// <summary>Keys Y, U, T select size 2, 3, 1; the hovered vert's highlight follows.</summary>
    [Fact]
    public void SizeKeysResizeTheHoverHighlight()
    {
        string[] looks = Looks(TestScene.RunHost("hover 0\nkey Y\nlook\nkey U\nlook\nkey T\nlook\n"));
        int[] sizes = { 2, 3, 1 };
        int[] highlighted = { 6, 16, 1 };
        Assert.Equal(3, looks.Length);
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains("Sizes: Size " + sizes[i] + "\n", looks[i]);
            Assert.Contains(", size " + sizes[i] + "\n", looks[i]);
            Assert.Contains("hover 0, highlighted " + highlighted[i] + "\n", looks[i]);
        }
    }

    /// <summary>F5 writes a PLANET of size 240 with a GAMEVERT per mesh vertex, and logs it.</summary>
    [Fact]
    public void F5SavesEveryVertToTheWorkingDirectory()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string output = TestScene.RunHost("key F5\n", dir);
        Assert.Contains("LoadSaveManager: Saved planet to file at ", output);
        var planets = new Parser(new Scanner(File.ReadAllText(Path.Combine(dir, "planetsave.cfg")))).Parse().GetNodesByNodeName("PLANET");
        Assert.Single(planets);
        Assert.Equal("240", planets[0].GetValue("size"));
        Assert.Equal(Enumerable.Range(0, 240).Select(i => i + " 0 Sand"),
            planets[0].GetNodesByNodeName("GAMEVERT").Select(v => v.GetValue("idx") + " " + v.GetValue("height") + " " + v.GetValue("brush")));
    }

    /// <summary>
    /// A save of the other size switches the planet, then loads on the next frame; a save of
    /// the current size loads at once. Heights and brushes come back and the terrain is rebuilt.
    /// </summary>
    [Fact]
    public void F9LoadsASaveOfEitherSize()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string file = Path.Combine(dir, "planetsave.cfg");
        File.WriteAllText(file, "PLANET {\nsize = 960\nGAMEVERT {\nidx = 0\nheight = 2\nbrush = Walls\n}\n}\n");
        string output = TestScene.RunHost("key F9\nframes 2\nlook\nclick Planet 960\nlook\nkey F9\nframes 2\nlook\nkey F5\n", dir);
        string[] looks = Looks(output);
        Assert.DoesNotContain("EXCEPTION: ", output);
        Assert.Contains("terrain: 320 meshes, 960 vertices\n", looks[1]);
        foreach (var look in new[] { looks[0], looks[2] })
        {
            Assert.Contains("planet: 960 vertices", look);
            Assert.DoesNotContain("terrain: 320 meshes, 960 vertices\n", look);
        }
        Assert.Contains("\tGAMEVERT\n\t{\n\t\tidx = 0\n\t\theight = 2\n\t\tbrush = Walls\n", File.ReadAllText(file));
    }

    /// <summary>
    /// No file, no PLANET node or an invalid size log an error; nodes without a valid idx are
    /// skipped. The planet stays as it was.
    /// </summary>
    [Theory]
    [InlineData(null, "ERROR: LoadSaveManager: Could not load; no file exists")]
    [InlineData("MOON {\nsize = 240\n}\n", "ERROR: Could not load planet: save file did not contain a PLANET node")]
    [InlineData("PLANET {\nsize = 100\n}\n", "ERROR: Could not load planet: PLANET node did not contain valid size")]
    [InlineData("PLANET {\nsize = 240\nGAMEVERT {\nheight = 2\n}\nGAMEVERT {\nidx = 240\nheight = 2\n}\n}\n", "LoadSaveManager: Loading planet")]
    public void F9OfABadSaveLeavesThePlanet(string save, string logged)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        if (save != null) File.WriteAllText(Path.Combine(dir, "planetsave.cfg"), save);
        string output = TestScene.RunHost("key F9\nframes 2\nlook\n", dir);
        Assert.Contains(logged, output);
        Assert.DoesNotContain("EXCEPTION: ", output);
        Assert.Contains("planet: 240 vertices", output);
        Assert.Contains("terrain: 80 meshes, 240 vertices\n", output);
    }
}
