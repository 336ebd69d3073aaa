/*
 * Exposes each IFlexClick callback as an inspector-assignable UnityEvent that receives the event's
 * pointerPress object, so a FlexEventTrigger listing this component in its triggers array can
 * route clicks to serialized listeners without code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using com.belvaro;

public class ClickHandler : MonoBehaviour, IFlexClick
{

	/// <summary>
	/// A concrete serializable subclass is needed so the generic UnityEvent can be shown and edited
	/// in the inspector.
	/// </summary>
	[System.Serializable]
	public class TargetEvent : UnityEvent< GameObject > { }
	public TargetEvent LeftClick;
	public TargetEvent RightClick;
	public TargetEvent LeftDown;
	public TargetEvent RightDown;
	public TargetEvent LeftUp;
	public TargetEvent RightUp;
	public TargetEvent DoubleClick;
	
	public virtual void OnLeftDown(PointerEventData eventData)
	{
	    LeftDown.Invoke( eventData.pointerPress );
	}

	public virtual void OnLeftUp( PointerEventData eventData)
	{
	    LeftUp.Invoke( eventData.pointerPress );
	}

	public virtual void OnRightDown (PointerEventData eventData)
	{
		RightDown.Invoke( eventData.pointerPress );
	}

	public virtual void OnRightUp (PointerEventData eventData)
	{
		RightUp.Invoke( eventData.pointerPress );
	}

	public virtual void OnLeftClick(PointerEventData eventData)
	{
	    QualeniaLogger.Log("OnLeftClick() " + gameObject.name);
	    LeftClick.Invoke( eventData.pointerPress );
	}

	public virtual void OnRightClick(PointerEventData eventData)
	{
	    RightClick.Invoke( eventData.pointerPress );
	}

	public virtual void OnDoubleClick(PointerEventData eventData)
	{
	    DoubleClick.Invoke( eventData.pointerPress );
	}

	/// <summary>
	/// Counts only listeners saved in the inspector; ones added at runtime with AddListener are
	/// ignored, so they never make FlexEventTrigger treat this object as double-click aware.
	/// </summary>
	public virtual bool IsHandlesDoubleClick() {
	    return DoubleClick.GetPersistentEventCount() > 0;
	}

	public virtual bool IsHandlesRightClick() {
	    return RightClick.GetPersistentEventCount() > 0;
	}
}
