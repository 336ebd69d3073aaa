/*
 * Tracks a scroller element's visibility and its last index in each named scroller. SetVisible
 * records the state and fires onVisible or onInvisible on every call, even when the state is
 * unchanged. The positions dictionary keeps one index per scrollerName, overwritten on repeat
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Колбэки видимости элемента скроллера.
/// Реализует события onVisible и onInvisible
/// </summary>

public class ScrollerItem : MonoBehaviour
{
    public bool IsVisible { get; private set; }
    public UnityEvent onVisible, onInvisible;
    
    private Dictionary<string, int> _positionsHistory = new Dictionary<string, int>();

    public void SetPosition(string scrollerName, int idx)
    {
        if (_positionsHistory.ContainsKey(scrollerName))
        {
            _positionsHistory[scrollerName] = idx;
            return;
        }

        _positionsHistory.Add(scrollerName, idx);
    }
    
    public void SetVisible(bool inview)
    {
        this.IsVisible = inview;
        if (inview)
            onVisible.Invoke();
        else
            onInvisible.Invoke();
    }

    public int GetIndexForScroller(string scrollerName)
    {
        if (_positionsHistory.ContainsKey(scrollerName))
            return _positionsHistory[scrollerName];

        // -1 means this scroller has never recorded a position for the item.
        return -1;
    }
}
