/*
 * Drop target for DragHandler, which invokes its enter and exit events directly and calls Dropped
 * when a drag ends over it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DropZone : MonoBehaviour
{
    public UnityEvent OnDragEnter;
    public UnityEvent OnDragExit;

    [Serializable]
    public class TargetEvent : UnityEvent<GameObject>
    {
    }

    public TargetEvent OnDrop;
    public bool ClearColorOnWake = true;

    public void Awake()
    {
        if (ClearColorOnWake)
        {
            // A clear color hides the zone visually while its collider still receives the drag
            // raycasts.
            GetComponent<Renderer>().material.color = Color.clear;
        }
    }

    public virtual void Dropped(GameObject target)
    {
        OnDrop.Invoke(target);
    }
}
