using System;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;
using Xunit.Abstractions;

public class EventTests
{
    readonly ITestOutputHelper output;
    public EventTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>Wins the first main levels the way the flow saves a win, then starts the player again.</summary>
    static void WinLevels(GameRun run, int count)
    {
        var db = MainProgressionManager.Instance.GetDatabase();
        for (int i = 0; i < count; i++)
            db.GetLevel(i).SaveResult(3, 1000);
        run.Restart();
    }

    [Fact]
    public void Explore()
    {
        using (var run = new GameRun())
        {
            WinLevels(run, 9);
            output.WriteLine(run.Do("tap StartGame", "wait 3", "screen"));
            for (int i = 0; i < 6; i++)
                output.WriteLine(run.Do("tap ButtonYes", "wait 2", "screen"));
            output.WriteLine(string.Join(",", MapPopupManager.Instance.LastShownPopups));
        }
    }
}
