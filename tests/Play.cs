using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game for a test: a fresh save folder (or a given one), the start's scene, and the start's typed commands;
/// what the game prints is kept.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Dir;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private readonly Runner runner;
    private readonly bool ownDir;

    public Play(string dir = null)
    {
        ownDir = dir == null;
        Dir = dir ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Dir);
        Console.SetOut(output);
        SceneBuilder.Build();
        runner = new Runner(output);
    }

    /// <summary>Runs the typed lines and returns what was printed meanwhile.</summary>
    public string Run(params string[] lines)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var line in lines) runner.Execute(line);
        return output.GetStringBuilder().ToString(from, output.GetStringBuilder().Length - from);
    }

    public string Screen() => Runner.Screen();

    public string Printed => output.ToString();

    /// <summary>The scene's object of that name (the first made).</summary>
    public static GameObject Object(string name) => System.Linq.Enumerable.First(Engine.AllGameObjects, g => g.name == name);

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        if (ownDir) Directory.Delete(Dir, true);
    }
}
