// The engine's player (stand-in for the Unity player): sets the data folder, adds the game's start
// object, runs frames and reads typed commands from standard input. No game logic lives here.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
        Console.WriteLine("player: data folder " + dataPath);
        var session = new PlayerSession(dataPath);
        Console.Write(session.Screen());
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
                break;
            Console.WriteLine("> " + line);
            string output = session.Execute(line);
            if (output.Length > 0)
                Console.WriteLine(output.TrimEnd('\n'));
        }
        Console.WriteLine(Application.QuitRequested ? "player: the game quit" : "player: end of input");
        return 0;
    }
}
