// The engine's player (stand-in for the Unity player): sets the data folder, adds the game's start
// object, runs frames and reads typed commands from standard input. No game logic lives here.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("player: no start object yet");
        return 0;
    }
}
