// Starts the game on a data folder and reads commands from standard input, one a line, until `quit`, the end
// of input (which quits too) or the game's own Application.Quit().
using System;
using GamePlayer;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string data = "playerdata";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else
            {
                Console.Error.WriteLine("usage: dotnet run --project player -- [--data DIR]");
                return 2;
            }
        }

        var player = new Player();
        player.Launch(data);
        bool echo = Console.IsInputRedirected;
        string line;
        while (!player.Stopped && (line = Console.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            player.Run(line);
        }
        if (!player.Stopped) player.Run("quit");
        return 0;
    }
}
