/*
 * Runs a pointer drag over a set of drop-zone GameObjects. OnBeginDrag records the dragged object
 * and shows the zones. Each OnDrag casts a camera ray through the pointer, leaving the current
 * zone when its collider is missed, then picking the first zone hit. OnEndDrag ends through
 * OnDragEnd, which exits any zone as a drop, hides the zones and raises OnDrop or OnNoDrop.
 * DragTarget and DropZone components are notified alongside the handler's own events.
 * lastDragTarget and activeDropZone are the state that helper components read.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using com.belvaro;

public class DragHandler : MonoBehaviour, IFlexDrag, IFlexHandler
{
    public GameObject[] dropZones;

    [Serializable]
    public class TargetEvent : UnityEvent<GameObject>
    {
    }

    public TargetEvent OnDragStarted;
    public TargetEvent OnDragStopped;
    public TargetEvent OnEnterDropzone;
    public TargetEvent OnExitDropzone;
    public TargetEvent OnDrop;
    public UnityEvent OnNoDrop;

    [Serializable]
    public class DraggingEvent : UnityEvent<Vector2>
    {
    }

    public DraggingEvent OnDragging;
    public GameObject lastDragTarget = null;
    public GameObject activeDropZone = null;
    public bool ManageDropZoneActive = true;

    /// <summary>
    /// Reads activeDropZone, so it must run before OnDragEnd clears it; OnDrop carries the dragged
    /// object, not the zone.
    /// </summary>
    public virtual void HandleDrop()
    {
        if (activeDropZone != null)
        {
            OnDrop.Invoke(lastDragTarget);
        }
        else
        {
            OnNoDrop.Invoke();
        }
    }

    private void SetDropZoneActive(bool act)
    {
        if (ManageDropZoneActive)
        {
            foreach (var dz in dropZones)
            {
                dz.gameObject.SetActive(act);
            }    
        }
    }

    /// <summary>
    /// Zones start hidden and are only shown between OnBeginDrag and OnDragEnd.
    /// </summary>
    public void Awake()
    {
        SetDropZoneActive(false);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        lastDragTarget = eventData.pointerDrag;
        activeDropZone = null;
        OnDragStarted.Invoke(lastDragTarget);
        SetDropZoneActive(true);
        var dt = eventData.pointerDrag.GetComponent<DragTarget>();
        if (dt != null)
        {
            dt.activeDragHandler = this;
            dt.DraggingStarted();
        }
    }

    /// <summary>
    /// Notifies the target, then the zone, then the handler's listeners; with dropped set, the
    /// Dropped calls precede the exit calls. Needs both fields set and leaves activeDropZone for
    /// the caller to clear.
    /// </summary>
    private void ExitDropzone(bool dropped)
    {
        var target = lastDragTarget.GetComponent<DragTarget>();
        var dz = activeDropZone.GetComponent<DropZone>();
        if (target != null)
        {
            if (dropped)
                target.Dropped(activeDropZone);
            target.DragExitDropZone(activeDropZone);
        }

        if (dz != null)
        {
            if (dropped)
                dz.Dropped(lastDragTarget);
            dz.OnDragExit.Invoke();
        }

        QualeniaLogger.Log("Exit DropZone " + activeDropZone.name);
        OnExitDropzone.Invoke(activeDropZone);
    }

    /// <summary>
    /// Listeners of OnDragStopped, OnDrop and OnNoDrop still see both fields, which are cleared
    /// only at the end.
    /// </summary>
    public virtual void OnDragEnd()
    {
        var target = lastDragTarget.GetComponent<DragTarget>();
        if (activeDropZone != null)
        {
            ExitDropzone(true);
        }

        SetDropZoneActive(false);
        if (target != null)
        {
            target.DraggingStopped();
            target.activeDragHandler = null;
        }

        OnDragStopped.Invoke(lastDragTarget);

        HandleDrop();

        activeDropZone = null;
        lastDragTarget = null;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // Ignores end events for drags that OnBeginDrag did not record.
        if ( lastDragTarget == null ) {
            return;
        }

        OnDragEnd();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (lastDragTarget == null) {
            return;
        }

        var ray = Camera.main.ScreenPointToRay(eventData.position);
        
        // Leaving is tested against the current zone's collider alone, so among overlapping zones
        // the current one is kept until the pointer leaves it.
        if (activeDropZone != null && !activeDropZone.gameObject.GetComponent<Collider>().Raycast(ray, out var hit2, float.MaxValue))
        {
            ExitDropzone(false);
            activeDropZone = null;
        }

        if (activeDropZone == null)
        {
            // Array order decides ties: if two zones are hit, the earlier entry becomes active.
            foreach (var dz in dropZones)
            {
                var col = dz.GetComponent<Collider>();
                if (col.Raycast(ray, out var hit, float.MaxValue))
                {
                    activeDropZone = dz;
                    var dropzone = activeDropZone.GetComponent<DropZone>();
                    if (dropzone != null)
                    {
                        dropzone.OnDragEnter.Invoke();
                    }

                    var dt = eventData.pointerDrag.GetComponent<DragTarget>();
                    if (dt != null)
                    {
                        dt.DragEnterDropZone(activeDropZone);
                    }

                    OnEnterDropzone.Invoke(dz);
                    QualeniaLogger.Log("Entered DropZone " + dz.name);
                    break;
                }
            }
        }

        OnDragging.Invoke(eventData.position);
    }
}
