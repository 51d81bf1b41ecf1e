// Replacement for the maker's UI toolkit: a screen (view) with its lifecycle, shown and closed by UIViewManager.
using System.Collections;
using UnityEngine;

/// <summary>
/// Lifecycle, run by UIViewManager: ShowView creates the view (UnityEngine.Prefab.Create, as the
/// engine fills an empty prefab) and calls ViewLoad(parameters) and ViewWillAppear at once; then,
/// on the view's own fiber, AnimateIn runs (over frames if it yields), then ViewDidAppear; the top
/// view gets ViewGotFocus (and loses it with ViewLostFocus when another view opens above it or it
/// closes). Close(result) sets ClosingResult and IsClosing and calls ViewWillDisappear at once; then
/// AnimateOut runs, then ViewDidDisappear and ViewUnload, the GameObject is destroyed and whoever
/// waits on the view's state (WaitForClose) goes on. Exceptions thrown in AnimateIn/AnimateOut are
/// logged and the lifecycle goes on.
/// </summary>
public class UIView : UIElement
{
    /// <summary>The toolkit's plain closing result: Back (0) leaves, Success (1) goes on.</summary>
    public enum Result
    {
        Back,
        Success
    }

    /// <summary>When above 0, the view is never laid out wider than this (UI units).</summary>
    protected float maxAjustedWidth;

    internal UIViewManager.UIViewState state;
    internal UIViewLayer layer;
    internal Fibers.Fiber lifecycleFiber;
    internal bool isOverlay;
    internal bool hasFocus;
    internal bool appeared;
    internal bool pooled;

    /// <summary>What Close was called with (null until then).</summary>
    public object ClosingResult { get; internal set; }

    public bool IsClosing { get; internal set; }

    public Camera ViewCamera { get { return UIViewManager.Instance.GetCamera(); } }

    internal float MaxAdjustedWidth { get { return maxAjustedWidth; } }

    public void Close(object result = null)
    {
        UIViewManager.Instance.CloseView(this, result, true);
    }

    /// <summary>Shows (or shares) the overlay view T above the views; each Obtain pairs with a ReleaseOverlay.</summary>
    protected T ObtainOverlay<T>() where T : UIView
    {
        return UIViewManager.Instance.ObtainOverlay<T>();
    }

    protected void ReleaseOverlay<T>() where T : UIView
    {
        UIViewManager.Instance.ReleaseOverlay<T>();
    }

    protected virtual void ViewLoad(object[] parameters)
    {
    }

    protected virtual void ViewWillAppear()
    {
    }

    protected virtual void ViewDidAppear()
    {
    }

    protected virtual void ViewWillDisappear()
    {
    }

    protected virtual void ViewDidDisappear()
    {
    }

    protected virtual void ViewUnload()
    {
    }

    protected virtual void ViewGotFocus()
    {
    }

    protected virtual void ViewLostFocus()
    {
    }

    /// <summary>Called by the manager when the screen size changes.</summary>
    protected virtual void ScreenSizeChanged()
    {
    }

    public virtual IEnumerator AnimateIn()
    {
        yield break;
    }

    public virtual IEnumerator AnimateOut()
    {
        yield break;
    }

    /// <summary>
    /// A view the engine destroys while it is still shown (the scene ends) disappears first, so it
    /// lets go of the events it subscribed to as it appeared.
    /// </summary>
    void OnDestroy()
    {
        if (state == null || state.closed || IsClosing)
        {
            return;
        }
        IsClosing = true;
        try
        {
            ViewWillDisappear();
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(GetType().Name + ".ViewWillDisappear on destroy: " + e.Message);
        }
    }

    internal void CallViewLoad(object[] parameters) { ViewLoad(parameters); }
    internal void CallViewWillAppear() { ViewWillAppear(); }
    internal void CallViewDidAppear() { ViewDidAppear(); }
    internal void CallViewWillDisappear() { ViewWillDisappear(); }
    internal void CallViewDidDisappear() { ViewDidDisappear(); }
    internal void CallViewUnload() { ViewUnload(); }
    internal void CallViewGotFocus() { ViewGotFocus(); }
    internal void CallViewLostFocus() { ViewLostFocus(); }
    internal void CallScreenSizeChanged() { ScreenSizeChanged(); }
}
