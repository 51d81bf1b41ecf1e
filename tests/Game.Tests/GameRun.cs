using System;
using System.IO;
using UnityEngine;
using VelviNia.Foundation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the player, as `dotnet run --project stubs/Player` does, in a fresh data folder.
/// </summary>
public class GameRun : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public PlayerSession Player;

    public GameRun()
    {
        Player = new PlayerSession(DataPath);
    }

    public string Do(params string[] commands)
    {
        string output = "";
        foreach (string command in commands)
            output += Player.Execute(command) + "\n";
        return output;
    }

    /// <summary>Starts the player again on the same data folder, as a new run of the program would.</summary>
    public void Restart()
    {
        Player = new PlayerSession(DataPath);
    }

    public T Get<T>() { return ManagerRepository.Get<T>(); }

    public UIView Top { get { return UIViewManager.Instance.TopView; } }

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
