/*
 * Receives EventSystem pointer and drag callbacks and fans each out to active MonoBehaviours in
 * triggers and to IFlexHandler objects in triggersV2, filtered by the interface the event needs.
 * All dispatch goes through ForEach, which drops everything while IsEventsFiring is false. A left
 * press starts a per-frame coroutine, and OnPointerClick and that coroutine share mLongPressTarget
 * and mUpDetected to choose between left click, double click, and a right click produced by
 * holding. Drags are tracked through a static pointer id shared by every instance, so only one
 * drag runs at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using com.belvaro;
using System.Collections.Generic;
using System.Linq;
using System;

public class FlexEventTrigger : MonoBehaviour
    , IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {

    public MonoBehaviour[] triggers;
    public IFlexHandler[] triggersV2;
    public bool eventsEnabled = true;
    public QualeniaAnimController disableDuringAnimation;

    private delegate void ActDlg<in T>(T obj);

    /// <summary>
    /// Checks the gate again itself, so even OnPointerExit, which has no check of its own, is
    /// silenced while events are off. A null entry in triggersV2 fails the is test and is skipped.
    /// </summary>
    void ForEach<T>(ActDlg<T> act ) where T : class
    {
        if (!IsEventsFiring    )
            return;
        foreach (var o in triggers )
        {
            if (o is T && o.gameObject.activeInHierarchy)
            {
                act(o as T);
            }
        }

        if (triggersV2 != null)
        {
            foreach (var o in triggersV2)
            {
                if (o is T)
                {
                    act(o as T);
                }
            }
        }
    }
	
	public IFlexClick[] GetHandlers()
	{
        return triggers.Where(b => b is IFlexClick && b.gameObject.activeInHierarchy).Cast<IFlexClick> ().ToArray() ;
	}

    [NonSerialized ]
    GameObject mLongPressTarget;//if not null, in this mode.
    /// <summary>
    /// Measured in seconds against Time.time; any value of 0 or below disables the recognizer and
    /// leaves clicks to the non-long-press branches of OnPointerClick.
    /// </summary>
    public float LongPressTiming = 1.0f;// 0 for disabling
    QualeniaLog mLogger = QualeniaLogger.GetLog ("FlexEventTrigger");
    /// <summary>
    /// Set by the first click while a long press is pending and double clicks are handled; it tells
    /// the coroutine the button was released, so the timeout yields a left click instead of a right
    /// click.
    /// </summary>
    [NonSerialized  ]
    bool mUpDetected = false;

	/// <summary>
	/// False while the optional animation controller is animating, when eventsEnabled is cleared,
	/// or when this object is inactive in the hierarchy.
	/// </summary>
	bool IsEventsFiring 
	{
		get {
            if (disableDuringAnimation != null && disableDuringAnimation.IsAnimating) return false;
            return eventsEnabled && gameObject.activeInHierarchy;
		}
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!IsEventsFiring)
            return;
        this.ForEach<IFlexPointer>(x => x.OnPointerEnter(eventData));
	}

    public void OnPointerExit(PointerEventData eventData)
    {
        this.ForEach<IFlexPointer>(x => x.OnPointerExit(eventData));
	}

    /// <summary>
    /// Claimed by the first OnBeginDrag across all instances and released only by OnEndDrag from
    /// the same pointer; drag events from other pointers are ignored meanwhile.
    /// </summary>
    public static int? currentDragPointerId = null;
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsEventsFiring   )
            return;
		if (eventData.button == PointerEventData.InputButton.Right)
		    this.ForEach<IFlexClick>(x => x.OnRightDown(eventData));
		else
		{
            // Uses the raycast hit object, which may be a child of this object, as the
            // pointerPress of the later synthesized event.
            StartLongPressRecognize(eventData.pointerPressRaycast.gameObject);
		    
		}
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsEventsFiring)
            return;
        if (eventData.button == PointerEventData.InputButton.Right)
            this.ForEach<IFlexClick>(x => x.OnRightUp(eventData));
        else
        {
            this.ForEach<IFlexClick>(x => x.OnLeftUp(eventData));

        }
    }

    bool IsHandlesDoubleClick()
    {
        return triggers.Any(x => x is IFlexClick && x.gameObject.activeInHierarchy && (x as IFlexClick).IsHandlesDoubleClick()  );
    }

    bool IsHandlesRightClick()
    {
        return triggers.Any(x => x is IFlexClick && x.gameObject.activeInHierarchy  && (x as IFlexClick)
            .IsHandlesRightClick());
    }

    bool IsHandlesDrag()
    {
        return triggers.Any(x => x is IFlexDrag && x.gameObject.activeInHierarchy);
    }

    public bool IsDoubleTap ()
        {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch (0).tapCount == 2;
        }
        return false ;
        }

    /// <summary>
    /// Example with a double-click handler and LongPressTiming 1: press at 0 s starts the timer,
    /// the click at 0.2 s sets mUpDetected, and a second click at 0.4 s fires OnDoubleClick;
    /// without it the coroutine fires OnLeftClick at 1 s. Clicks ending a drag are dropped when an
    /// active drag handler exists.
    /// </summary>
    public void OnPointerClick (PointerEventData eventData)
    {
        if (eventData.dragging && IsHandlesDrag ()) return ;
        if (IsLongPressing   )
        {
            if (IsHandlesDoubleClick ())//we must handle both up & click events to generate click/dbclick
            {
                if (mUpDetected   )
                {//up already detected, this is the second click
                    EndLongPressRecognize();
                    this.ForEach<IFlexClick>(x => x.OnDoubleClick(eventData));
                }
                else
                {
                    mUpDetected = true;
                }
            }
            else
            {
                EndLongPressRecognize();
                this.ForEach<IFlexClick>(x => x.OnLeftClick(eventData));
            }
            

        }else if (eventData.button == PointerEventData.InputButton.Left
            && !IsHandlesDoubleClick ()
            && !IsHandlesRightClick ()
            && !eventData.dragging )
        {
            // Reached only with no pending long press, for example when LongPressTiming is 0; then
            // any active trigger that handles double or right clicks suppresses the plain left
            // click.
            this.ForEach<IFlexClick>(x => x.OnLeftClick(eventData));
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            this.ForEach<IFlexClick>(x => x.OnRightClick(eventData));
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Cancels a pending long press even while events are off; the coroutine sees
        // IsLongPressing false on its next frame and stops.
        EndLongPressRecognize();
        if (!IsEventsFiring)
            return;
        if (currentDragPointerId != null) {
            return ;//canot start another drag
        }
        currentDragPointerId = eventData.pointerId;
        this.ForEach<IFlexDrag>(x => x.OnBeginDrag(eventData));
    }
    
    public void OnEndDrag (PointerEventData eventData)
    {
        if (currentDragPointerId == null || currentDragPointerId != eventData.pointerId) {
            return ;//no drag happening or a different pointer
        }
        // Released before the IsEventsFiring check so turning events off mid-drag cannot leave the
        // static id claimed.
        currentDragPointerId = null;
        if (!IsEventsFiring)
            return;
        this.ForEach<IFlexDrag>(x => x.OnEndDrag(eventData));
    }
    
    public void OnDrag (PointerEventData eventData)
    {
        if (!IsEventsFiring) return;
        if (currentDragPointerId == null || currentDragPointerId != eventData.pointerId  ) {
            return ;//no drag happening or changed pointers on the way(ignore)
        }
        this.ForEach<IFlexDrag>(x => x.OnDrag (eventData));
    }

    public void FireLeftClick()
    {
        PointerEventData evtdat = new PointerEventData(EventSystem.current);
        evtdat.pointerPress = this.gameObject;
        this.ForEach<IFlexClick>(x => x.OnLeftClick(evtdat));
    }

    public void SetHandlers(params IFlexHandler[] handlers)
    {
        triggersV2 = handlers;
    }

    /// <summary>
    /// Copies the sequence once, so lazy iterators such as those from FlexEvents run at assignment
    /// time.
    /// </summary>
    public void SetHandlers(IEnumerable<IFlexHandler> handlers)
    {
        triggersV2 = handlers.ToArray ();
    }

    #region LongPress

    void StartLongPressRecognize (GameObject target)
    {
        if (LongPressTiming > 0 && !IsLongPressing)
        {
            mLongPressTarget = target;
            mUpDetected = false ;
            StartCoroutine(WaitForLongPress());
        }
    }

    void EndLongPressRecognize()
    {
        mLongPressTarget = null;
        mUpDetected = false;
    }

    bool IsLongPressing    {
        get { return mLongPressTarget != null   ; }
    }

    /// <summary>
    /// Polls once per frame. Example: started at Time.time 10.0 with LongPressTiming 1.0, it fires
    /// on the first frame at or after 11.0; if this object is inactive then, nothing fires but the
    /// state is still cleared.
    /// </summary>
    IEnumerator WaitForLongPress ()
    {
    float start = Time.time ;
    while (true)
    {
        if (!IsLongPressing)
            yield break;
        if (Time.time >= start + LongPressTiming)
        {
                if (this.gameObject.activeInHierarchy)
                {
                    PointerEventData evtdat = new PointerEventData(EventSystem.current);
                    evtdat.pointerPress = mLongPressTarget;
                    if (mUpDetected )
                    {
                        mLogger.Log("long press handling -> firing left click");
                        this.ForEach<IFlexClick>(x => x.OnLeftClick(evtdat));
                    }
                    else {
                        mLogger.Log("long press handling -> firing right click");
                        this.ForEach<IFlexClick>(x => x.OnRightClick(evtdat));
                    }
                }
                EndLongPressRecognize();
            yield break;
        }
        yield return 0 ;
    }
    }
    #endregion
}
