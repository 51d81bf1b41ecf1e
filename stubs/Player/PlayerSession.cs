// The engine's player (stand-in for the Unity player): sets the data folder, adds the scene's start object, runs
// frames and feeds the typed commands to the game as the engine's input would. No game logic lives here.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using VelviNia.Foundation;

/// <summary>
/// Drives the game frame by frame from typed commands: the constructor resets the engine loop, sets
/// the data path, adds a GameStart object and runs 0.5 s, which is 15 frames of 1/30 s. Execute
/// splits a line on spaces, skips blank and # lines, and turns tap, escape, drag, wait and screen
/// into view taps, key or mouse input and frame runs, letting 0.5 s pass after each input. Screen
/// lists the open views and, for a built, active board, the level figures and a grid printed top
/// row first.
/// </summary>
public class PlayerSession
{
    public const float FrameTime = 1f / 30f;

    public PlayerSession(string dataPath)
    {
        EngineLoop.Reset();
        Application.SetPersistentDataPath(dataPath);
        Application.QuitRequested = false;
        new GameObject("Start").AddComponent<GameStart>();
        Wait(0.5f);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineLoop.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime)));
    }

    /// <summary>Runs one typed command and returns what it printed.</summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return "";
        string result;
        switch (words[0])
        {
            case "tap":
                result = UIViewManager.Instance.Tap(words[1], words.Length > 2 ? words[2] : null);
                Wait(0.5f);
                return result;
            case "escape":
                Input.SetKey(KeyCode.Escape, true);
                Frames(1);
                Input.SetKey(KeyCode.Escape, false);
                Wait(0.5f);
                return "escape";
            case "drag":
                result = Drag(words);
                // The engine runs on while the chain resolves, the pieces drop and the board refills.
                for (int i = 0; i < 600 && GameBoard.Instance != null && GameBoard.Instance.IsResolving; i++)
                    Frames(1);
                Wait(0.5f);
                return result;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "screen":
                return Screen();
            default:
                return "unknown command " + words[0] + " (tap NAME [SENDER], drag X,Y X,Y ..., wait SECONDS, escape, screen, quit)";
        }
    }

    string Drag(string[] words)
    {
        GameBoard board = GameBoard.Instance;
        if (board == null || !board.BoardIsBuilt)
            return "no board";
        // A view opened over the level (a banner, an offer) lies in front of the board and takes the press.
        UIView top = UIViewManager.Instance.TopView;
        if (top != null && !(top is GameView) && !(top is GameBackgroundView))
            return top.GetType().Name + " is in front of the board";
        Camera camera = UIViewManager.Instance.GetCamera();
        // While the board waits for the extra-moves answer, the booster's dark cover lies in front of it and takes the press.
        GameView view = UIViewManager.Instance.FindView<GameView>();
        GameObject target = board.IsDecidingForExtraMoves && view != null ? view.boosterMessageBlackBackground : board.gameObject;
        int numY = (int)Math.Sqrt(board.BoardCells.Count);
        for (int i = 1; i < words.Length; i++)
        {
            string[] xy = words[i].Split(',');
            Hex cell = board.BoardCells[HexGridUtils.GetIndexFromCoord(numY, int.Parse(xy[0]), int.Parse(xy[1]))];
            Vector2 pos = camera.WorldToScreenPoint(cell.transform.position);
            Input.SetMouse(pos, true);
            bool sent = i == 1 ? UICamera.Press(target, pos) : UICamera.Drag(pos);
            if (!sent)
            {
                Input.SetMouse(pos, false);
                return "input is disabled";
            }
            Frames(1);
        }
        UICamera.Release(UICamera.currentTouch.pos);
        Input.SetMouse(UICamera.currentTouch.pos, false);
        return "dragged " + (words.Length - 1) + " cells";
    }

    public string Screen()
    {
        var sb = new StringBuilder(UIViewManager.Instance.DescribeOpenViews());
        GameBoard board = GameBoard.Instance;
        if (board != null && board.BoardIsBuilt && board.gameObject.activeInHierarchy)
        {
            LevelSession session = ManagerRepository.Get<LevelSession>();
            sb.AppendFormat("level {0}  moves {1}  points {2}  goal {3}/{4}  stars {5}  state {6}\n", session.LevelId, session.MovesLeft,
                session.Points, session.GoalProgress, session.GoalAmount, session.StarsAchieved, session.State);
            int numY = (int)Math.Sqrt(board.BoardCells.Count);
            for (int y = numY - 1; y >= 0; y--)
            {
                sb.Append(y).Append(' ');
                for (int x = 0; x < numY; x++)
                    sb.Append(CellText(board.BoardCells[HexGridUtils.GetIndexFromCoord(numY, x, y)]));
                sb.Append('\n');
            }
            sb.Append("  ");
            for (int x = 0; x < numY; x++)
                sb.Append(x.ToString().PadLeft(4));
            sb.Append('\n');
        }
        return sb.ToString();
    }

    static string CellText(Hex cell)
    {
        if (cell.Disabled)
            return "   #";
        if (cell.piece == null)
            return "   .";
        string color = cell.piece.PieceColor == PieceColor.Unknown ? "" : cell.piece.PieceColor.ToString().Substring(0, 1);
        string type = cell.piece.Type == PieceType.Normal ? "" : cell.piece.Type.ToString().Substring(0, 2);
        return (type + color + (cell.Trapped ? "*" : "") + (cell.HoneyAmount > 0 ? "~" : "")).PadLeft(4);
    }
}
