using System;
using UnityEngine;

// The start: makes the scene, then reads typed lines (see README) and runs them until the input ends or the game quits.
public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        SceneBuilder.Build();
        var runner = new Runner(Console.Out);
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            runner.Execute(line);
        }
        if (Engine.QuitRequested) Console.WriteLine("quit");
        return 0;
    }
}
