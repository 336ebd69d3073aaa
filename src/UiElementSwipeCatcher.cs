/*
 * Detects swipes on a UI element and can drag a target along with the pointer. Each press clears
 * the caught flag and records the target's start position. While dragging, the target follows
 * until a swipe is caught, and CatchSwipe fires OnSwipe once when the filtered offset from the
 * press point passes the sensitivity on either axis. After a caught swipe, ending the drag clears
 * the UI selection, and pointer up briefly disables an attached Button so the release does not
 * also click it. The target can snap back at the end.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class UnityVector2Event : UnityEvent<Vector2>
{
    // I shouldn't need to define this here, but the Unity editor is getting confused with UI-less MonoBehaviors.
}

public class UiElementSwipeCatcher : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Minimum offset per axis in screen pixels; an axis set to 0 or less never fires.
    /// </summary>
    public Vector2 sensitivityForEventFire;
    public UnityVector2Event OnSwipe;

    public Transform targetObjectForMoving;
    public bool returnToStartPositionOnEnd = false;
    /// <summary>
    /// Scales the pointer offset per axis before the target moves; a value of 0 or less also keeps
    /// PositionFilter from applying the direction flags on that axis.
    /// </summary>
    public Vector2 objectMovingLimits = new Vector2(1, 1);

    /// <summary>
    /// Direction switches for PositionFilter: objectMovingXRight false zeroes negative x,
    /// objectMovingXLeft false zeroes positive x, and the Y flags zero negative (down) and positive
    /// (up) y.
    /// </summary>
    [HideInInspector]
    public bool objectMovingXLeft = true;
    [HideInInspector]
    public bool objectMovingXRight = true;
    [HideInInspector]
    public bool objectMovingYUp = true;
    [HideInInspector]
    public bool objectMovingYDown = true;

    /// <summary>
    /// Set once a swipe fires; it stops further target movement and firing until the next press or
    /// drag start.
    /// </summary>
    bool _isSwipeCatched = false;
    Vector2 _targetObjectStartPosition;

    #region Pointer events
    public void OnPointerDown(PointerEventData eventData)
    {
        _isSwipeCatched = false;

        if (targetObjectForMoving != null)
        {
            _targetObjectStartPosition = targetObjectForMoving.localPosition;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isSwipeCatched = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isSwipeCatched)
        {
            if (targetObjectForMoving != null)
            {
                // Places the target at its start position plus the offset from the press point, so
                // pointer offsets of 10 then 20 px leave it 20 px from where it started.
                Vector2 newPosition = eventData.position - eventData.pressPosition;
                newPosition.x *= objectMovingLimits.x;
                newPosition.y *= objectMovingLimits.y;
                newPosition = PositionFilter(newPosition);
                targetObjectForMoving.localPosition = _targetObjectStartPosition + newPosition;
            }

            // Once this fires, later drag events stop moving the target.
            CatchSwipe(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isSwipeCatched)
        {
            CatchSwipe(eventData);
        }

        if (_isSwipeCatched)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        // Without snap-back, the target stays where the drag left it.
        if (returnToStartPositionOnEnd)
        {
            if (targetObjectForMoving != null)
            {
                targetObjectForMoving.localPosition = _targetObjectStartPosition;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_isSwipeCatched)
        {
            CatchSwipe(eventData);
        }

        if (_isSwipeCatched)
        {
            // Disabling the Button for a moment stops this release from counting as a click.
            // EnableButtonBack restores it 0.01 s later through Invoke by method name, so renaming
            // that method breaks the restore.
            Button button = this.gameObject.GetComponent<Button>();

            if (button != null && button.interactable)
            {
                button.interactable = false;
                this.Invoke("EnableButtonBack", 0.01f);
            }
        }

        if (returnToStartPositionOnEnd)
        {
            if (targetObjectForMoving != null)
            {
                targetObjectForMoving.localPosition = _targetObjectStartPosition;
            }
        }
    }
    #endregion

    void EnableButtonBack()
    {
        Button button = this.gameObject.GetComponent<Button>();
        if (button != null)
        {
            button.interactable = true;
        }
    }

    /// <summary>
    /// Zeroes any component pointing in a blocked direction, only on axes whose moving limit is
    /// above 0; with objectMovingYUp false, (5, 12) becomes (5, 0).
    /// </summary>
    Vector2 PositionFilter(Vector2 pos)
    {
        if (objectMovingLimits.x > 0)
        {
            if (pos.x < 0 && !objectMovingXRight)
            {
                pos.x = 0;
            }
            if (pos.x > 0 && !objectMovingXLeft)
            {
                pos.x = 0;
            }
        }

        if (objectMovingLimits.y > 0)
        {
            if (pos.y < 0 && !objectMovingYDown)
            {
                pos.y = 0;
            }
            if (pos.y > 0 && !objectMovingYUp)
            {
                pos.y = 0;
            }
        }

        return pos;
    }

    void CatchSwipe(PointerEventData eventData)
    {
        // Measured from the press point, so a slow drag still fires once its total offset passes
        // the threshold.
        Vector2 delta = new Vector2(eventData.position.x - eventData.pressPosition.x, eventData.position.y - eventData.pressPosition.y);
        delta = PositionFilter(delta);

        // Sensitivity (100, 0) with offset (-120, 300) fires on x alone; the y axis never counts
        // because its threshold is 0.
        if ((sensitivityForEventFire.x > 0 && Mathf.Abs(delta.x) > Mathf.Abs(sensitivityForEventFire.x)) ||
            (sensitivityForEventFire.y > 0 && Mathf.Abs(delta.y) > Mathf.Abs(sensitivityForEventFire.y)))
        {
            if (OnSwipe != null)
            {
                // Listeners get the raw offset, not the filtered delta used for the test.
                OnSwipe.Invoke(eventData.position - eventData.pressPosition);
            }
            _isSwipeCatched = true;
        }
    }
}
