using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's scene for the tests: built in this process without the mod, or the built host run
/// as a child process with a command script, since only one EvleLia can wake in a process.
/// </summary>
static class TestScene
{
    /// <summary>
    /// Builds the host's scene without the mod, runs its first frame and returns the planet.
    /// </summary>
    public static TileManager Build()
    {
        GameScene.Build(false);
        Engine.RunFrame();
        return Object.FindObjectOfType<PlanetMaster>().currentPlanet.GetComponent<TileManager>();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.RunFrame();
    }

    /// <summary>
    /// Runs the built host on the script in the folder dir (a new one if null) and returns what
    /// it printed.
    /// </summary>
    public static string RunHost(string script, string dir = null)
    {
        dir = dir ?? Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "script.txt"), script);
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "GameHost.dll"));
        start.ArgumentList.Add("script.txt");
        using (var host = Process.Start(start))
        {
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }
    }
}
