/*
 * Forwards pointer enter and exit to two inspector-assigned UnityEvents: enter passes the object
 * under the current raycast, exit passes the event's pointerEnter object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerHandler : MonoBehaviour, IFlexPointer {

    [System.Serializable]
    public class TargetEvent : UnityEngine.Events.UnityEvent<GameObject> { }
    public TargetEvent pointerEnter;
    public TargetEvent pointerExit;


    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerEnter.Invoke(eventData.pointerCurrentRaycast.gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerExit.Invoke(eventData.pointerEnter);
    }
}
