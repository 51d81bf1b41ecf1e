// Replacement for the maker's UI toolkit: shows, stacks, closes and finds views (screens), and answers layout questions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Fibers;
using UnityEngine;

/// <summary>
/// Keeps the open views in the order they were shown (OpenViews, top last). The top view
/// (TopView / TopLayer) is the last one that is neither an overlay nor closing; it has the focus
/// and the escape key. A view is made with UnityEngine.Prefab.Create (fields filled as an empty
/// prefab), or copied from a prefab registered by name (AddNewViewToPool / AddOrReplaceView).
/// FadeAndSwitchView and CloseAll switch at once (closed views skip AnimateOut).
/// Stand-in helpers for the player and tests: OpenViews, TopView, Tap, DescribeOpenViews.
/// </summary>
public class UIViewManager : MonoBehaviour
{
    public static class Orientation
    {
        public const LayoutOrientation Portrait = LayoutOrientation.Portrait;
        public const LayoutOrientation Landscape = LayoutOrientation.Landscape;
    }

    /// <summary>What ShowView returns: the view, and its closing result once closed.</summary>
    public class UIViewState
    {
        readonly UIView view;
        object result;

        internal UIViewState(UIView view)
        {
            this.view = view;
        }

        public UIView View { get { return view; } }

        /// <summary>True once the view has closed (or is gone).</summary>
        public bool IsClosed
        {
            get { return closed || view == null; }
        }

        internal bool closed;

        public object ClosingResult
        {
            get { return view != null && view.IsClosing ? view.ClosingResult : result; }
        }

        internal void SetResult(object closingResult)
        {
            result = closingResult;
        }

        /// <summary>Yields once a frame until the view has closed.</summary>
        public IEnumerator WaitForClose()
        {
            while (!IsClosed)
            {
                yield return null;
            }
        }
    }

    /// <summary>The state of a view shown by its type. ClosingResult is dynamic so callers may cast it or compare it with their result enum.</summary>
    public class UIViewStateGeneric<T> : UIViewState where T : UIView
    {
        internal UIViewStateGeneric(UIView view) : base(view)
        {
        }

        public new T View { get { return (T)base.View; } }

        public new dynamic ClosingResult { get { return base.ClosingResult; } }
    }

    sealed class Overlay
    {
        public UIView view;
        public int count;
    }

    const int FirstViewLayer = 8;
    const int LastViewLayer = 29;

    static UIViewManager instance;

    readonly List<UIView> views = new List<UIView>();
    readonly Dictionary<string, UIView> prefabs = new Dictionary<string, UIView>();
    readonly Dictionary<string, UIView> idle = new Dictionary<string, UIView>();
    readonly Dictionary<Type, Overlay> overlays = new Dictionary<Type, Overlay>();
    Camera uiCamera;
    int screenWidth;
    int screenHeight;
    int escapeUsedFrame = -1;

    public static UIViewManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("UIViewManager").AddComponent<UIViewManager>();
            }
            return instance;
        }
    }

    /// <summary>Height over width: 1 or more is portrait.</summary>
    public float CurrentAspectRatio
    {
        get { return Screen.width > 0 ? (float)Screen.height / Screen.width : 1f; }
    }

    public LayoutOrientation CurrentOrientation
    {
        get { return CurrentAspectRatio >= 1f ? LayoutOrientation.Portrait : LayoutOrientation.Landscape; }
    }

    /// <summary>Stand-in helper: the open views, bottom first, top last (overlays and closing views included).</summary>
    public IList<UIView> OpenViews
    {
        get
        {
            Prune();
            return views.AsReadOnly();
        }
    }

    /// <summary>Stand-in helper: the top view (not an overlay, not closing), or null.</summary>
    public UIView TopView
    {
        get
        {
            Prune();
            for (int i = views.Count - 1; i >= 0; i--)
            {
                if (!views[i].isOverlay && !views[i].IsClosing)
                {
                    return views[i];
                }
            }
            return null;
        }
    }

    /// <summary>The layer of the top view, or null when no view is open.</summary>
    public UIViewLayer TopLayer
    {
        get
        {
            UIView top = TopView;
            return top != null ? top.layer : null;
        }
    }

    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        UICamera.ResetState();
        NinjaUI.CameraShaker.ResetState();
        screenWidth = Screen.width;
        screenHeight = Screen.height;
    }

    void Update()
    {
        if (Screen.width == screenWidth && Screen.height == screenHeight)
        {
            return;
        }
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        if (uiCamera != null)
        {
            uiCamera.orthographicSize = screenHeight * 0.5f;
        }
        foreach (UIView view in new List<UIView>(OpenViews))
        {
            if (view != null)
            {
                view.Size = ViewSize(view);
                view.CallScreenSizeChanged();
            }
        }
    }

    /// <summary>The camera the UI is drawn with (orthographic, one unit per screen pixel, centred on the origin).</summary>
    public Camera GetCamera()
    {
        if (uiCamera == null)
        {
            GameObject go = new GameObject("UICamera");
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(0f, 0f, -1000f);
            uiCamera = go.AddComponent<Camera>();
            uiCamera.orthographicSize = Screen.height * 0.5f;
            go.AddComponent<UICamera>();
        }
        return uiCamera;
    }

    public UIViewStateGeneric<T> ShowView<T>(params object[] parameters) where T : UIView
    {
        UIView view = CreateView(typeof(T), typeof(T).Name);
        UIViewStateGeneric<T> state = new UIViewStateGeneric<T>(view);
        Open(view, state, parameters, false);
        return state;
    }

    /// <summary>Shows a view by name: a prefab registered under that name, else the UIView subclass of that name.</summary>
    public UIViewState ShowView(string viewName, params object[] parameters)
    {
        UIView view = CreateView(FindViewType(viewName), viewName);
        UIViewState state = new UIViewState(view);
        if (view == null)
        {
            Debug.LogError("UIViewManager: there is no view named " + viewName);
            state.closed = true;
            return state;
        }
        Open(view, state, parameters, false);
        return state;
    }

    /// <summary>Closes every open view and shows T (at once; this stand-in draws no fade).</summary>
    public UIViewStateGeneric<T> FadeAndSwitchView<T>(params object[] parameters) where T : UIView
    {
        CloseAll();
        return ShowView<T>(parameters);
    }

    /// <summary>Closes every open view except the given ones, top first, without their AnimateOut; their ClosingResult is null.</summary>
    public void CloseAll(params UIView[] except)
    {
        Prune();
        for (int i = views.Count - 1; i >= 0; i--)
        {
            if (i >= views.Count)
            {
                continue;
            }
            UIView view = views[i];
            if (except != null && Array.IndexOf(except, view) >= 0)
            {
                continue;
            }
            CloseView(view, null, false);
        }
    }

    /// <summary>The topmost open view of type T, or null.</summary>
    public T FindView<T>() where T : UIView
    {
        Prune();
        for (int i = views.Count - 1; i >= 0; i--)
        {
            T view = views[i] as T;
            if (view != null)
            {
                return view;
            }
        }
        return null;
    }

    /// <summary>The view of that name: the open one, else a loaded but hidden pooled instance (made if needed).</summary>
    public UIView GetView(string viewName)
    {
        Prune();
        for (int i = views.Count - 1; i >= 0; i--)
        {
            if (views[i].name == viewName)
            {
                return views[i];
            }
        }
        UIView view;
        if (idle.TryGetValue(viewName, out view) && view != null)
        {
            return view;
        }
        view = CreateView(FindViewType(viewName), viewName);
        if (view == null)
        {
            return null;
        }
        view.pooled = true;
        view.gameObject.SetActive(false);
        idle[viewName] = view;
        return view;
    }

    /// <summary>Hands a view fetched with GetView back to the pool (an open view is left alone).</summary>
    public void ReleaseView(UIView view)
    {
        if (view == null || views.Contains(view))
        {
            return;
        }
        view.pooled = true;
        view.gameObject.SetActive(false);
        idle[view.name] = view;
    }

    /// <summary>Registers a view prefab under its name.</summary>
    public void AddNewViewToPool(UIView prefab)
    {
        if (prefab != null)
        {
            prefabs[prefab.name] = prefab;
        }
    }

    /// <summary>Registers a view prefab under its name, dropping a pooled instance made from an older one.</summary>
    public void AddOrReplaceView(UIView prefab)
    {
        if (prefab == null)
        {
            return;
        }
        prefabs[prefab.name] = prefab;
        UIView old;
        if (idle.TryGetValue(prefab.name, out old))
        {
            idle.Remove(prefab.name);
            if (old != null)
            {
                Destroy(old.gameObject);
            }
        }
    }

    public bool HasDynamicView(string viewName)
    {
        return viewName != null && prefabs.ContainsKey(viewName);
    }

    public UIViewLayer GetViewLayerWithView(UIView view)
    {
        return view != null && views.Contains(view) ? view.layer : null;
    }

    /// <summary>
    /// True on the frame the escape key goes down, when the top view is on that Unity layer and
    /// input is enabled; only the first caller in a frame gets true.
    /// </summary>
    public bool IsEscapeKeyDownAndAvailable(int layer)
    {
        if (UICamera.InputDisabled || !Input.GetKeyDown(KeyCode.Escape) || escapeUsedFrame == Time.frameCount)
        {
            return false;
        }
        UIView top = TopView;
        if (top == null || top.gameObject.layer != layer)
        {
            return false;
        }
        escapeUsedFrame = Time.frameCount;
        return true;
    }

    /// <summary>
    /// Stand-in helper (the player's tap): calls methodName(UIEvent) (or methodName()) on the top
    /// view, or on an active component inside it (as a button's receiver); failing that, clicks an
    /// active UIButton of it whose method or object name is methodName. Views under the top one are
    /// covered and get no tap, but where the top one is a bar of buttons laid over a map (a view
    /// named ...Buttons or ...ButtonView) or a level's background (...BackgroundView): these cover
    /// nothing, so the tap goes on to the view beneath. The event's sender is the view's
    /// child object named senderName when given and found, else the view's own object. Exceptions
    /// thrown by the method reach the caller. Returns what happened, one line.
    /// </summary>
    public string Tap(string methodName, string senderName = null)
    {
        if (UICamera.InputDisabled)
        {
            return "input is disabled";
        }
        List<UIView> reached = new List<UIView>();
        for (int i = views.IndexOf(TopView); i >= 0; i--)
        {
            if (views[i].isOverlay || views[i].IsClosing)
            {
                continue;
            }
            reached.Add(views[i]);
            string name = views[i].GetType().Name;
            if (!name.EndsWith("Buttons") && !name.EndsWith("ButtonView") && !name.EndsWith("BackgroundView"))
            {
                break;
            }
        }
        foreach (UIView view in reached)
        {
            MonoBehaviour target = view;
            MethodInfo method = FindTapMethod(view.GetType(), methodName);
            foreach (MonoBehaviour part in view.GetComponentsInChildren<MonoBehaviour>())
            {
                if (method != null)
                {
                    break;
                }
                if (!(part is UIView))
                {
                    target = part;
                    method = FindTapMethod(part.GetType(), methodName);
                }
            }
            if (method == null)
            {
                continue;
            }
            GameObject sender = FindChild(view.gameObject, senderName) ?? view.gameObject;
            object[] args = method.GetParameters().Length == 1 ? new object[] { new UIEvent(sender) } : new object[0];
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
            return "tapped " + target.GetType().Name + "." + methodName;
        }
        foreach (UIView view in reached)
        {
            foreach (UIButton button in view.GetComponentsInChildren<UIButton>())
            {
                if (button.methodName == methodName || button.name == methodName)
                {
                    button.Click();
                    return "clicked button " + button.name + " of " + view.GetType().Name;
                }
            }
        }
        return "the top view has no " + methodName;
    }

    /// <summary>
    /// Stand-in helper (the player's screen): one line per open view, bottom first, then an indented
    /// line per active UILabel with text: "name: text"; a last line says when UI input is disabled.
    /// </summary>
    public string DescribeOpenViews()
    {
        StringBuilder sb = new StringBuilder();
        foreach (UIView view in OpenViews)
        {
            sb.Append(view.GetType().Name);
            if (view.isOverlay)
            {
                sb.Append(" (overlay)");
            }
            if (view.IsClosing)
            {
                sb.Append(" (closing)");
            }
            if (view == TopView)
            {
                sb.Append(" (top)");
            }
            sb.Append('\n');
            foreach (UILabel label in view.GetComponentsInChildren<UILabel>())
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    sb.Append("  ").Append(label.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
                }
            }
        }
        if (UICamera.InputDisabled)
        {
            sb.Append("(UI input disabled)\n");
        }
        return sb.ToString();
    }

    internal T ObtainOverlay<T>() where T : UIView
    {
        Overlay overlay;
        if (overlays.TryGetValue(typeof(T), out overlay) && overlay.view != null && !overlay.view.IsClosing)
        {
            overlay.count++;
            return (T)overlay.view;
        }
        UIView view = CreateView(typeof(T), typeof(T).Name);
        Open(view, new UIViewStateGeneric<T>(view), new object[0], true);
        overlays[typeof(T)] = new Overlay { view = view, count = 1 };
        return (T)view;
    }

    internal void ReleaseOverlay<T>() where T : UIView
    {
        Overlay overlay;
        if (!overlays.TryGetValue(typeof(T), out overlay))
        {
            return;
        }
        overlay.count--;
        if (overlay.count <= 0)
        {
            overlays.Remove(typeof(T));
            CloseView(overlay.view, null, true);
        }
    }

    internal void CloseView(UIView view, object result, bool animate)
    {
        if (view == null || view.IsClosing || !views.Contains(view))
        {
            return;
        }
        view.IsClosing = true;
        view.ClosingResult = result;
        view.state.SetResult(result);
        if (view.lifecycleFiber != null)
        {
            view.lifecycleFiber.Terminate();
        }
        if (view.hasFocus)
        {
            view.hasFocus = false;
            view.CallViewLostFocus();
        }
        foreach (KeyValuePair<Type, Overlay> pair in overlays)
        {
            if (pair.Value.view == view)
            {
                overlays.Remove(pair.Key);
                break;
            }
        }
        try
        {
            view.CallViewWillDisappear();
        }
        finally
        {
            // The close goes on even when ViewWillDisappear threw (the caller still gets the exception).
            Fiber fiber = new Fiber();
            view.lifecycleFiber = fiber;
            fiber.Start(DisappearCr(view, animate));
        }
    }

    UIView CreateView(Type type, string viewName)
    {
        UIView view;
        if (idle.TryGetValue(viewName, out view))
        {
            idle.Remove(viewName);
            if (view != null)
            {
                view.gameObject.SetActive(true);
                return view;
            }
        }
        UIView prefab;
        if (prefabs.TryGetValue(viewName, out prefab) && prefab != null && (type == null || type.IsInstanceOfType(prefab)))
        {
            view = Instantiate(prefab);
            view.name = viewName;
            view.gameObject.SetActive(true);
            return view;
        }
        if (type == null)
        {
            return null;
        }
        return (UIView)UnityEngine.Prefab.Create(type, viewName);
    }

    void Open(UIView view, UIViewState state, object[] parameters, bool overlay)
    {
        view.state = state;
        view.isOverlay = overlay;
        view.IsClosing = false;
        view.ClosingResult = null;
        view.appeared = false;
        view.layer = new UIViewLayer(view, FreeLayer());
        SetLayer(view.gameObject, view.layer.Layer);
        views.Add(view);
        if (!overlay)
        {
            UpdateFocus();
        }
        view.Size = ViewSize(view);
        try
        {
            view.CallViewLoad(parameters ?? new object[0]);
            if (view.IsClosing || state.closed)
            {
                return;
            }
            view.Size = ViewSize(view);
            view.CallViewWillAppear();
            if (view.IsClosing || state.closed)
            {
                return;
            }
        }
        catch
        {
            // A view whose ViewLoad or ViewWillAppear threw is taken away again; the caller gets the exception.
            views.Remove(view);
            state.closed = true;
            if (view != null)
            {
                Destroy(view.gameObject);
            }
            UpdateFocus();
            throw;
        }
        Fiber fiber = new Fiber();
        view.lifecycleFiber = fiber;
        fiber.Start(AppearCr(view));
    }

    IEnumerator AppearCr(UIView view)
    {
        yield return RunGuarded(view.AnimateIn());
        if (view == null || view.IsClosing)
        {
            yield break;
        }
        view.appeared = true;
        view.CallViewDidAppear();
        UpdateFocus();
    }

    IEnumerator DisappearCr(UIView view, bool animate)
    {
        if (animate)
        {
            yield return RunGuarded(view.AnimateOut());
        }
        views.Remove(view);
        if (view != null)
        {
            Guard(view.CallViewDidDisappear, view, "ViewDidDisappear");
            Guard(view.CallViewUnload, view, "ViewUnload");
            if (view.pooled)
            {
                view.gameObject.SetActive(false);
                idle[view.name] = view;
            }
            else
            {
                Destroy(view.gameObject);
            }
        }
        view.state.closed = true;
        UpdateFocus();
    }

    /// <summary>Runs an animation on a fiber of its own, so an exception in it only ends the animation.</summary>
    static IEnumerator RunGuarded(IEnumerator animation)
    {
        if (animation == null)
        {
            yield break;
        }
        Fiber fiber = new Fiber(FiberBucket.Manual);
        fiber.Start(animation);
        try
        {
            while (fiber.Step())
            {
                yield return null;
            }
        }
        finally
        {
            fiber.Terminate();
        }
    }

    static void Guard(Action action, UIView view, string what)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError("UIViewManager: " + view.GetType().Name + "." + what + " threw: " + e);
        }
    }

    void UpdateFocus()
    {
        UIView top = TopView;
        foreach (UIView view in views.ToArray())
        {
            if (view != top && view.hasFocus)
            {
                view.hasFocus = false;
                view.CallViewLostFocus();
            }
        }
        if (top != null && !top.hasFocus && top.appeared && !top.IsClosing)
        {
            top.hasFocus = true;
            top.CallViewGotFocus();
        }
    }

    /// <summary>Drops views whose objects were destroyed from outside; their waiters go on.</summary>
    void Prune()
    {
        for (int i = views.Count - 1; i >= 0; i--)
        {
            if (views[i] == null)
            {
                if (!ReferenceEquals(views[i], null) && views[i].state != null)
                {
                    views[i].state.closed = true;
                }
                views.RemoveAt(i);
            }
        }
    }

    Vector2 ViewSize(UIView view)
    {
        float width = Screen.width;
        if (view.MaxAdjustedWidth > 0f && width > view.MaxAdjustedWidth)
        {
            width = view.MaxAdjustedWidth;
        }
        return new Vector2(width, Screen.height);
    }

    int FreeLayer()
    {
        for (int layer = FirstViewLayer; layer <= LastViewLayer; layer++)
        {
            bool used = false;
            foreach (UIView view in views)
            {
                if (view != null && view.layer != null && view.layer.Layer == layer)
                {
                    used = true;
                    break;
                }
            }
            if (!used)
            {
                return layer;
            }
        }
        return LastViewLayer;
    }

    static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }

    static MethodInfo FindTapMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(UIEvent)))
                {
                    return m;
                }
            }
        }
        return null;
    }

    static GameObject FindChild(GameObject root, string childName)
    {
        if (string.IsNullOrEmpty(childName))
        {
            return null;
        }
        foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
        {
            // "Parent/Child" names a child under a named parent (an instantiator's instance).
            if (child.name == childName || (child.parent != null && child.parent.name + "/" + child.name == childName))
            {
                return child.gameObject;
            }
        }
        return null;
    }

    static Type FindViewType(string viewName)
    {
        return LevelJson.FindType(viewName, typeof(UIView));
    }
}
