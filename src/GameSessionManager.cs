using System;

/// <summary>
/// Game sessions: a session starts when the game starts, and again when it comes back to the
/// front after a while away. Screens that open popups at a session's start listen to
/// NewSessionStarted.
/// </summary>
public class GameSessionManager
{
    static GameSessionManager instance;

    public static GameSessionManager Instance
    {
        get { return instance ?? (instance = new GameSessionManager()); }
    }

    public event Action NewSessionStarted;

    public void StartNewSession()
    {
        if (NewSessionStarted != null)
        {
            NewSessionStarted();
        }
    }
}
