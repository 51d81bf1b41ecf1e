// Replacement for the maker's UI toolkit: a scrolling list of UI elements that reports which cells are visible.
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// Cells are laid out one after the other under a content object, along x when the panel is wider
/// than high and along y (downwards) otherwise. The scroll offset moves the content. After adding
/// (EndAdding, or each AddToContent outside BeginAdding/EndAdding) and after scrolling, cells that
/// come into or leave the panel's rectangle are reported through OnCellVisibilityChanged; a panel
/// of size zero shows every cell.
/// </summary>
public class UIListPanel : UIElement
{
    readonly List<UIElement> cells = new List<UIElement>();
    readonly HashSet<UIElement> visible = new HashSet<UIElement>();
    readonly Fiber scrollFiber = new Fiber();
    Transform content;
    bool adding;
    Vector2 scroll;

    public event Action<UIElement, bool> OnCellVisibilityChanged;

    public Vector2 TotalContentSize { get; private set; }

    bool Horizontal { get { return Size.x > Size.y; } }

    Transform Content
    {
        get
        {
            if (content == null)
            {
                GameObject go = new GameObject("Content");
                go.layer = gameObject.layer;
                go.transform.SetParent(transform, false);
                content = go.transform;
            }
            return content;
        }
    }

    public void BeginAdding()
    {
        adding = true;
    }

    public void EndAdding()
    {
        adding = false;
        Relayout();
    }

    public void AddToContent(UIElement element)
    {
        if (element == null)
        {
            return;
        }
        element.transform.SetParent(Content, false);
        cells.Add(element);
        if (!adding)
        {
            Relayout();
        }
    }

    public void DestroyAllContent()
    {
        scrollFiber.Terminate();
        foreach (UIElement cell in cells)
        {
            if (cell != null)
            {
                Destroy(cell.gameObject);
            }
        }
        cells.Clear();
        visible.Clear();
        TotalContentSize = Vector2.zero;
        SetScroll(Vector2.zero);
    }

    public void SetScroll(Vector2 position)
    {
        scroll = position;
        Content.localPosition = new Vector3(position.x, position.y, Content.localPosition.z);
        UpdateVisibility();
    }

    public void SetScrollAnimated(Vector2 position, float duration, Action onDone)
    {
        scrollFiber.Start(ScrollCr(scroll, position, duration, onDone));
    }

    IEnumerator ScrollCr(Vector2 from, Vector2 to, float duration, Action onDone)
    {
        yield return FiberAnimation.Animate(duration, t => SetScroll(Vector2.Lerp(from, to, t)));
        if (onDone != null)
        {
            onDone();
        }
    }

    void Relayout()
    {
        cells.RemoveAll(c => c == null);
        bool horizontal = Horizontal;
        float along = 0f;
        float across = 0f;
        foreach (UIElement cell in cells)
        {
            Vector2 s = cell.Size;
            Vector3 p = cell.transform.localPosition;
            if (horizontal)
            {
                cell.transform.localPosition = new Vector3(along + s.x * 0.5f, 0f, p.z);
                along += s.x;
                across = Mathf.Max(across, s.y);
            }
            else
            {
                cell.transform.localPosition = new Vector3(0f, -(along + s.y * 0.5f), p.z);
                along += s.y;
                across = Mathf.Max(across, s.x);
            }
        }
        TotalContentSize = horizontal ? new Vector2(along, across) : new Vector2(across, along);
        UpdateVisibility();
    }

    void UpdateVisibility()
    {
        Vector2 size = Size;
        bool showAll = size.x <= 0f || size.y <= 0f;
        foreach (UIElement cell in cells.ToArray())
        {
            if (cell == null)
            {
                continue;
            }
            bool show = showAll || Overlaps(cell, size);
            if (show != visible.Contains(cell))
            {
                if (show)
                {
                    visible.Add(cell);
                }
                else
                {
                    visible.Remove(cell);
                }
                if (OnCellVisibilityChanged != null)
                {
                    OnCellVisibilityChanged(cell, show);
                }
            }
        }
    }

    bool Overlaps(UIElement cell, Vector2 size)
    {
        // Cell centre in panel space; the panel's rectangle is centred on its origin.
        Vector2 centre = new Vector2(cell.transform.localPosition.x + scroll.x, cell.transform.localPosition.y + scroll.y);
        Vector2 half = cell.Size * 0.5f;
        return centre.x + half.x > -size.x * 0.5f && centre.x - half.x < size.x * 0.5f
            && centre.y + half.y > -size.y * 0.5f && centre.y - half.y < size.y * 0.5f;
    }
}
