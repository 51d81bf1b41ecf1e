using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>A new save: unless told not to, the player answers the age gate with the year it offers and is at the title.</summary>
    public GameRun(bool answerAgeGate = true)
    {
        Player = Start(DataPath);
        if (answerAgeGate)
            Do("tap ContinueClicked");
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
        Player = Start(DataPath);
    }

    /// <summary>Each start in this process stands for a new run of the program, which makes its challenge manager once.</summary>
    static PlayerSession Start(string dataPath)
    {
        typeof(MasteryChallengeManager).GetProperty("Instance").SetValue(null, null);
        return new PlayerSession(dataPath);
    }

    public T Get<T>() { return ManagerRepository.Get<T>(); }

    public UIView Top { get { return UIViewManager.Instance.TopView; } }

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    public static string Words(Hex cell)
    {
        List<Hex> cells = GameBoard.Instance.BoardCells;
        int i = cells.IndexOf(cell), numY = (int)System.Math.Sqrt(cells.Count);
        return (i / numY) + "," + (i % numY);
    }

    /// <summary>A chain of same-coloured plain pieces on the board (the longest up to the length), as the player's drag words.</summary>
    public static string Chain(int length, PieceColor color = PieceColor.Unknown)
    {
        List<Hex> cells = GameBoard.Instance.BoardCells;
        List<Hex> best = new List<Hex>();
        foreach (Hex start in cells)
            if (color == PieceColor.Unknown || (Plain(start) && start.piece.PieceColor == color))
                Extend(new List<Hex> { start }, ref best, length);
        return string.Join(" ", best.Select(Words));
    }

    public static string ChainFrom(Hex start, int length)
    {
        List<Hex> best = new List<Hex>();
        Extend(new List<Hex> { start }, ref best, length);
        return string.Join(" ", best.Select(Words));
    }

    public static void Extend(List<Hex> chain, ref List<Hex> best, int length)
    {
        Hex last = chain[chain.Count - 1];
        if (!Plain(last) || best.Count >= length)
            return;
        if (chain.Count > best.Count)
            best = new List<Hex>(chain);
        foreach (Hex next in last.GetActiveNeighboors())
        {
            if (chain.Contains(next) || !Plain(next) || next.piece.PieceColor != chain[0].piece.PieceColor)
                continue;
            chain.Add(next);
            Extend(chain, ref best, length);
            chain.RemoveAt(chain.Count - 1);
        }
    }

    /// <summary>Taps away the popups, as a player would, until a view of the type (the map's buttons unless told) is on top.</summary>
    public void ClosePopups(Type top = null)
    {
        for (int i = 0; i < 10 && Top.GetType() != (top ?? typeof(MapViewButtons)); i++)
        {
            Do(Top is DailyQuestView ? "wait 8" : "wait 0");
            new[] { "Dismiss", "DismissClicked", "OkClicked", "ButtonNo", "CloseClicked", "ButtonCloseClicked" }.First(b => Do("tap " + b).Contains("tapped"));
            Do("wait 1");
        }
    }

    /// <summary>Plays the open level to its goal as a player would, then runs until the level has closed.</summary>
    public void PlayToGoal(int length = 8)
    {
        LevelSession session = Get<LevelSession>();
        for (int i = 0; i < 100 && !session.HasReachedGoal && session.State == LevelSession.SessionState.Playing; i++)
            Do(Top is FreeGoodiesView ? "tap NoThanksClicked" : UICamera.InputDisabled ? "wait 0.5" : "drag " + NextMove(session, length));
        for (int i = 0; i < 200 && UIViewManager.Instance.FindView<GameView>() != null; i++)
            Do("wait 0.5");
    }

    /// <summary>The longest chain in a colour the goal still needs; on a drop-piece level one through a cell a drop piece
    /// falls into (below it in its column, or diagonally below it).</summary>
    public static string NextMove(LevelSession session, int length)
    {
        List<Hex> cells = GameBoard.Instance.BoardCells;
        HashSet<string> under = new HashSet<string>(cells.Where(c => c.piece != null && c.piece.Type == PieceType.DropPiece)
            .SelectMany(d => cells.Where(c => cells.IndexOf(c) / Level.NUM_CELLS_Y == cells.IndexOf(d) / Level.NUM_CELLS_Y && cells.IndexOf(c) < cells.IndexOf(d))
                .Concat(new[] { d.GetActiveNeighboor(Direction.DownLeft), d.GetActiveNeighboor(Direction.DownRight) }))
            .Where(c => c != null).Select(Words));
        return cells.Where(c => under.Count > 0).Select(c => ChainFrom(c, length)).FirstOrDefault(c => c.Split(' ').Length >= 3 && c.Split(' ').Any(under.Contains))
            ?? Chain(length, Enum.GetValues(typeof(PieceColor)).Cast<PieceColor>().Where(c => session.GetCollectRemaining(c) > 0).DefaultIfEmpty(PieceColor.Unknown).First());
    }

    public static bool Plain(Hex cell)
    {
        return cell != null && !cell.Disabled && cell.piece != null && cell.piece.Type == PieceType.Normal;
    }
}
