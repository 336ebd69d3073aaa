/*
 * Per-object hooks that DragHandler calls during a drag, each forwarding to a UnityEvent. The
 * methods are virtual so subclasses can use the zone argument, which the base ignores.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DragTarget : MonoBehaviour
{
    public UnityEvent onDragStarted;
    public UnityEvent onDragStopped;
    public UnityEvent onEnterDropZone;
    public UnityEvent onExitDropZone;
    public UnityEvent onDrop;

    /// <summary>
    /// DragHandler sets this when a drag of this object begins and clears it when the drag ends.
    /// </summary>
    public DragHandler activeDragHandler;

    public virtual void DraggingStarted()
    {
        onDragStarted.Invoke();
    }

    public virtual void DraggingStopped()
    {
        onDragStopped.Invoke();
    }

    public virtual void Dropped(GameObject dz)
    {
        onDrop.Invoke();
    }

    public virtual void DragEnterDropZone(GameObject dz)
    {
        onEnterDropZone.Invoke();
    }

    public virtual void DragExitDropZone(GameObject dz)
    {
        onExitDropZone.Invoke();
    }
}
