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

    public Play(string dir = null, bool own = false)
    {
        ownDir = dir == null || own;
        Dir = dir ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Dir);
        Console.SetOut(output);
        SceneBuilder.Build();
        runner = new Runner(output);
    }

    /// <summary>
    /// A run whose save says the opening was seen, started into the base: a first run marks it, earns what the test
    /// needs through the game's own methods, and saves (in the given folder, or a fresh one).
    /// </summary>
    public static Play InBase(Action earned = null, string dir = null)
    {
        var first = new Play(dir);
        first.Run("wait 2");
        GameDataManager.Instance.SetOP();
        earned?.Invoke();
        SaveLoadManager.Instance.SaveAll();
        first.Dispose(keep: true);
        var p = new Play(first.Dir, own: dir == null);
        p.Run("wait 4", "click StartButton", "wait 2");
        return p;
    }

    static CI.QuickSave.QuickSaveSettings SaveSettings => new CI.QuickSave.QuickSaveSettings
    {
        SecurityMode = CI.QuickSave.SecurityMode.Aes, Password = "SAVE_PASSWORD_PLACEHOLDER", CompressionMode = CI.QuickSave.CompressionMode.Gzip,
    };

    /// <summary>What the save file holds under that key.</summary>
    public static SaveData Saved(string key) => CI.QuickSave.QuickSaveReader.Create("SaveData", SaveSettings).Read<SaveData>(key);

    /// <summary>Puts that value in the save file under the key, as an earlier version of the game may have left it.</summary>
    public static void Resave(string key, SaveData value) => CI.QuickSave.QuickSaveWriter.Create("SaveData", SaveSettings).Write(key, value).Commit();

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

    public void Dispose() => Dispose(keep: false);

    private void Dispose(bool keep)
    {
        Console.SetOut(console);
        Engine.Reset();
        if (ownDir && !keep && Directory.Exists(Dir)) Directory.Delete(Dir, true);
    }
}
