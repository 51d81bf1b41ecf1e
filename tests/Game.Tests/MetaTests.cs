using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;
using Xunit.Abstractions;

public class MetaTests
{
    readonly ITestOutputHelper output;

    public MetaTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    [Fact]
    public void Explore()
    {
        using (var run = new GameRun())
        {
            run.Do("tap StartGame", "wait 30");
            output.WriteLine(run.Player.Screen());
            for (int i = 0; i < 20 && ManagerRepository.Get<LevelSession>().State == LevelSession.SessionState.Playing; i++)
            {
                string chain = LongestChain();
                output.WriteLine(run.Do("drag " + chain, "wait 3"));
                output.WriteLine(run.Player.Screen());
            }
            output.WriteLine(run.Do("wait 20"));
            output.WriteLine(run.Player.Screen());
            DumpFibers();
        }
    }

    void DumpFibers()
    {
        var t = typeof(Fibers.Fiber);
        var sched = (System.Collections.IList)t.GetField("scheduled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        foreach (object f in sched)
        {
            var stack = (System.Collections.IList)t.GetField("stack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
            var names = new List<string>();
            foreach (object fr in stack)
                names.Add(fr.GetType().GetField("enumerator").GetValue(fr).GetType().Name);
            output.WriteLine("fiber: " + string.Join(" > ", names));
        }
    }

    /// <summary>The longest chain of same-coloured plain pieces on the board, as the player's drag words.</summary>
    static string LongestChain()
    {
        List<Hex> cells = GameBoard.Instance.BoardCells;
        List<Hex> best = new List<Hex>();
        foreach (Hex start in cells)
            Extend(new List<Hex> { start }, ref best);
        int numY = (int)System.Math.Sqrt(cells.Count);
        return string.Join(" ", best.Select(c => { int i = cells.IndexOf(c); return (i / numY) + "," + (i % numY); }));
    }

    static void Extend(List<Hex> chain, ref List<Hex> best)
    {
        Hex last = chain[chain.Count - 1];
        if (!Plain(last) || best.Count >= 8)
            return;
        if (chain.Count > best.Count)
            best = new List<Hex>(chain);
        foreach (Hex next in last.GetActiveNeighboors())
        {
            if (chain.Contains(next) || !Plain(next) || next.piece.PieceColor != chain[0].piece.PieceColor)
                continue;
            chain.Add(next);
            Extend(chain, ref best);
            chain.RemoveAt(chain.Count - 1);
        }
    }

    static bool Plain(Hex cell)
    {
        return cell != null && !cell.Disabled && cell.piece != null && cell.piece.Type == PieceType.Normal;
    }
}
