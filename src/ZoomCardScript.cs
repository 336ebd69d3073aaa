/*
 * Input mode for viewing one card up close and stepping to its neighbours. ZoomTarget records the
 * card and where its neighbours come from (the card alone, a scroller, or a given list) and pushes
 * the mode; Activate and Deactivate then drive the ZoomCameraHandler on the same object and raise
 * OnActivatedTarget. ScrollCard steps through the list, scrolling the scroller first when the next
 * card is out of view, and CanScroll answers the same question without moving.
 */
using System.Collections.Generic;
using com.belvaro;
using UnityEngine;

public class ZoomCardScript : QualeniaInputMode
{
    public QualeniaBaseScroller scroller;
    /// <summary>
    /// Used only while scroller is null; GetCardList prefers the scroller's own element list.
    /// </summary>
    public IList<GameObject> elements;

    public GameObject target;

    [System.Serializable]
    public class TargetEvent : UnityEngine.Events.UnityEvent<GameObject> { }

    /// <summary>
    /// Raised with the new card whenever the zoomed card is set or changes.
    /// </summary>
    public TargetEvent OnActivatedTarget;

    public void ZoomTarget(GameObject t)
    {
        target = t;
        scroller = null;
        elements = new List<GameObject>();
        elements.Add(t);
        Zoom();
    }

    public void ZoomTarget(GameObject t, QualeniaBaseScroller scroll)
    {
        target = t;
        scroller = scroll;
        elements = null;
        Zoom();
    }

    public void ZoomTarget(GameObject t, IList<GameObject> items)
    {
        target = t;
        scroller = null;
        elements = items;
        Zoom();
    }

    /// <summary>
    /// Does nothing without a target; otherwise pushes this input mode, whose Activate does the
    /// actual zoom.
    /// </summary>
    public void Zoom()
    {
        if (target == null)
            return;
        PushInputMode();
    }

    public override void Activate()
    {
        base.Activate();
        // Needs a ZoomCameraHandler on this same object.
        GetComponent<ZoomCameraHandler>().ZoomTarget(target);
        OnActivatedTarget.Invoke(target);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        GetComponent<ZoomCameraHandler>().ZoomOut();
        // Cleared so a later ZoomOut finds no active card and returns at once.
        target = null;
    }

    public void ZoomOut()
    {
        if (target == null)
            return;
        PopInputMode();
    }

    public void Rezoom(GameObject t)
    {
        target = t;
        GetComponent<ZoomCameraHandler>().ZoomTarget(target);
        OnActivatedTarget.Invoke(target);
    }

    /// <summary>
    /// Returns the scroller's elements when a scroller is set, otherwise the stored list, and hands
    /// the scroller back through the out parameter.
    /// </summary>
    IList<GameObject> GetCardList(out QualeniaBaseScroller outscroller)
    {
        outscroller = scroller;
        if (scroller != null)
            return scroller.elements;
        return elements;
    }

    public void ScrollCard(int delta)
    {
        QualeniaBaseScroller scroller;
        var list = GetCardList(out scroller);
        // A target missing from the list gives IndexOf -1, so a delta of 1 lands on index 0.
        var idx = list.IndexOf(target) + delta;
        if (idx < 0 || idx >= list.Count)
            return;
        // For a card out of view, the saved pose is dropped so the old card is not snapped back
        // while the scroller moves it, and the zoom is handed to the scroller's animation
        // controller as a DelegateAnim.
        if (scroller != null && !scroller.IsInView(idx, true))
        {
            GetComponent<ZoomCameraHandler>().ReleaseTargetPos();
            scroller.SafeScrollBy(delta);
            // The target changes at once, so OnActivatedTarget listeners see the new card before
            // the camera moves.
            target = list[idx];
            OnActivatedTarget.Invoke(target);
            scroller.animController.Add(new DelegateAnim(() =>
            {
                GetComponent<ZoomCameraHandler>().ZoomTarget(target);
            }));
        }
        else
            Rezoom(list[idx]);
    }

    public void ScrollNext()
    {
        ScrollCard(1);
    }

    public void ScrollPrev()
    {
        ScrollCard(-1);
    }

    /// <summary>
    /// Follows ScrollCard's checks: false outside the list; for a card out of view, a positive
    /// delta asks IsScrollableUp and a negative one IsScrollableDown; any other case is true.
    /// </summary>
    public bool CanScroll(int delta)
    {
        QualeniaBaseScroller scroller;
        var list = GetCardList(out scroller);
        var targetidx = list.IndexOf(target);
        var idx = targetidx + delta;
        if (idx < 0 || idx >= list.Count)
            return false;
        if (scroller != null && !scroller.IsInView(idx, true))
        {
            if (delta > 0)
                return scroller.IsScrollableUp;
            else if (delta < 0)
                return scroller.IsScrollableDown;
        }
        return true;
    }
}
