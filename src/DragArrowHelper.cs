/*
 * Shows a ThreePointLine from the dragged object while a DragHandler drag runs. The line points at
 * the active drop zone if there is one, and otherwise at the pointer's point on dragPlane. It is
 * cleared and hidden when the drag stops.
 */
using UnityEngine;

public class DragArrowHelper : MonoBehaviour
{
    public InfinitePlane dragPlane;
    public ThreePointLine line;
    public DragHandler dragHandler;
    public bool autoInit = true;

    // Start is called before the first frame update
    public void Start()
    {
        // With autoInit off, the three public handlers must be wired up elsewhere.
        if (autoInit)
        {
            dragHandler.OnDragStarted.AddListener(x => OnDragStarted());
            dragHandler.OnDragging.AddListener(x => OnDragging(x));
            dragHandler.OnDragStopped.AddListener(x => OnDragStopped());
        }

        line.gameObject.SetActive(false);
    }

    public void OnDragStarted()
    {
        line.gameObject.SetActive(true);
    }

    public void OnDragStopped()
    {
        line.Clear();
        line.gameObject.SetActive(false);
    }

    public void OnDragging(Vector2 pos)
    {
        if (dragHandler.activeDropZone != null)
        {
            line.SetPoints(dragHandler.lastDragTarget.transform.position, dragHandler.activeDropZone.transform.position);
        }
        else
        {
            // If the pointer ray misses the plane, the line keeps its previous points.
            if (dragPlane.Raycast(pos, out var hit))
            {
                line.SetPoints(dragHandler.lastDragTarget.transform.position, hit);
            }
        }
    }
}
