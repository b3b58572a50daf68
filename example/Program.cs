// The start: dotnet run --project example -- [--server URL] [--data DIR] [SCENE]
// Loads SCENE (default UI) and reads the player's commands, one a line, from standard input.
using System;
using System.IO;
using UnityEngine;

internal static class Program
{
    static void Main(string[] args)
    {
        string server = null;
        string data = Path.Combine(Environment.CurrentDirectory, "player-data");
        string scene = "UI";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else scene = args[i];
        }
        App.Boot(server, data);
        Player.Start(scene);
        Player.Run(Console.In, Console.Out);
    }
}
