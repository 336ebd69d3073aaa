/*
 * Makes the dragged object follow the pointer across dragPlane. It records the object's transform
 * when a drag begins and can tween it toward rotateVector with DOTween. On a drag that ends
 * without a drop, it applies the recorded transform again.
 */
using DG.Tweening;
using UnityEngine;

public class DragObjectHelper : MonoBehaviour
{
    public InfinitePlane dragPlane;
    public TransformStruct startPosition;    
    public DragHandler dragHandler;
    public bool autoInit = true;
    public bool rotateOnStart = false;
    public Vector3 rotateVector;
    public float rotateTime = 0.5f;

    private Transform _lastDragTargetTransform = null;
    private Tweener mRotateTween = null;
    // Start is called before the first frame update
    public void Start()
    {
        if (autoInit)
        {                      
            dragHandler.OnDragStarted.AddListener(x => OnBeginDrag());
            dragHandler.OnDragging.AddListener(x => OnDragging(x));
            // Only drags without a drop reset; a dropped object stays where it was released.
            dragHandler.OnNoDrop.AddListener(() => ResetDragTarget());
        }
    }

    public void ResetDragTarget()
    {
        // lastDragTarget is still set here because DragHandler raises OnNoDrop before clearing it.
        if (dragHandler.lastDragTarget != null)
        {
            // The tween is killed first so it does not keep rotating the object after the reset.
            if (mRotateTween != null)
            {
                mRotateTween.Kill();
                mRotateTween = null;
            }

            startPosition.SetTransform(dragHandler.lastDragTarget.transform);
        }

        if (_lastDragTargetTransform != null)
        {
            startPosition.SetTransform(_lastDragTargetTransform);
            _lastDragTargetTransform = null;
        }
    }

    public void OnBeginDrag()
    {            
        startPosition = new TransformStruct(dragHandler.lastDragTarget.transform);

        if (rotateOnStart)
        {
            mRotateTween = dragHandler.lastDragTarget.transform.DORotate(rotateVector, rotateTime);
        }
    }

    public void OnDragging(Vector2 pos)
    {
        var g = dragHandler.lastDragTarget;
        if (dragPlane.Raycast(pos, out var hit))
        {
            g.transform.position = hit;
        }
    }
}
