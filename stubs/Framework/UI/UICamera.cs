// Replacement for the maker's UI toolkit: the UI input camera (touch state, input lock) and the player's way to touch objects.
using UnityEngine;

/// <summary>
/// Holds the current touch and the last object hit. DisableInput/EnableInput are counted: each
/// DisableInput takes a lock and each EnableInput gives one back (never below none), and input
/// stays off while any lock is held. Stand-in helpers Press, Drag and Release let the player or a
/// test touch an object: they set currentTouch and lastHit and send OnPress(bool) / OnDrag(Vector2
/// delta) to the object's components, as the toolkit's camera does; they do nothing while input is
/// disabled.
/// </summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        /// <summary>Screen position in pixels.</summary>
        public Vector2 pos;
        /// <summary>Movement since the previous touch event.</summary>
        public Vector2 delta;
        /// <summary>The object being pressed, or null.</summary>
        public GameObject pressed;
    }

    public struct Hit
    {
        public Transform transform;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();

    public static Hit lastHit;

    static int inputLocks;

    public static bool InputDisabled { get { return inputLocks > 0; } }

    public static void DisableInput()
    {
        inputLocks++;
    }

    public static void EnableInput()
    {
        inputLocks = Mathf.Max(0, inputLocks - 1);
    }

    /// <summary>Stand-in only: presses the object at a screen position (OnPress(true)). False while input is disabled.</summary>
    public static bool Press(GameObject target, Vector2 screenPos)
    {
        if (InputDisabled || target == null)
        {
            return false;
        }
        currentTouch.delta = Vector2.zero;
        currentTouch.pos = screenPos;
        currentTouch.pressed = target;
        lastHit.transform = target.transform;
        Send(target, "OnPress", true);
        return true;
    }

    /// <summary>Stand-in only: moves the pressed touch to a screen position (OnDrag(delta) to the pressed object).</summary>
    public static bool Drag(Vector2 screenPos)
    {
        GameObject target = currentTouch.pressed;
        if (InputDisabled || target == null)
        {
            return false;
        }
        currentTouch.delta = screenPos - currentTouch.pos;
        currentTouch.pos = screenPos;
        Send(target, "OnDrag", currentTouch.delta);
        return true;
    }

    /// <summary>Stand-in only: releases the pressed touch at a screen position (OnPress(false)).</summary>
    public static bool Release(Vector2 screenPos)
    {
        GameObject target = currentTouch.pressed;
        if (target == null)
        {
            return false;
        }
        currentTouch.delta = screenPos - currentTouch.pos;
        currentTouch.pos = screenPos;
        currentTouch.pressed = null;
        if (InputDisabled)
        {
            return false;
        }
        Send(target, "OnPress", false);
        return true;
    }

    /// <summary>Clears the touch state and enables input (a new UIViewManager does this).</summary>
    internal static void ResetState()
    {
        inputLocks = 0;
        currentTouch = new MouseOrTouch();
        lastHit = new Hit();
    }

    static void Send(GameObject target, string message, object value)
    {
        target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }
}
