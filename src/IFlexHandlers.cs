/*
 * Pointer-event interfaces split by concern: clicks with separate down, up, click and double-click
 * callbacks, drags, and enter/exit. All three share the empty IFlexHandler marker, so one
 * reference type can hold any of them.
 */
using UnityEngine.EventSystems;

public interface IFlexHandler
{
}

public interface IFlexClick : IFlexHandler
{
    void OnLeftDown(PointerEventData eventData);
    void OnLeftUp(PointerEventData eventData);
    void OnRightDown(PointerEventData eventData);
    void OnRightUp(PointerEventData eventData);

    void OnLeftClick(PointerEventData eventData);
    void OnRightClick(PointerEventData eventData);

    void OnDoubleClick(PointerEventData eventData);

    /// <summary>
    /// These two queries let a click handler state whether it wants double clicks and right clicks
    /// at all.
    /// </summary>
    bool IsHandlesDoubleClick();
    bool IsHandlesRightClick();
}

public interface IFlexDrag : IFlexHandler
{
    void OnBeginDrag(PointerEventData eventData);
    void OnEndDrag(PointerEventData eventData);
    void OnDrag(PointerEventData eventData);
}

public interface IFlexPointer : IFlexHandler
{
    void OnPointerEnter(PointerEventData eventData);
    void OnPointerExit(PointerEventData eventData);
}
