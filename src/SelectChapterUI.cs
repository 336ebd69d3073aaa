/*
 * Handles pointer-down events on the chapter screen by comparing the name of the object under the
 * pointer with chapter1 to chapter4.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectChapterUI : UiScreen, IPointerDownHandler {

	// Use this for initialization
	void Start () {
	
	}

    public void OnPointerDown(PointerEventData data)
    {
        // The name comes from the event system's current raycast hit; any other name passes
        // through every branch.
        if (data.pointerCurrentRaycast.gameObject.name =="chapter1" )
        {
        }
        else if (data.pointerCurrentRaycast.gameObject.name =="chapter2" )
        {
        }
        else if (data.pointerCurrentRaycast.gameObject.name =="chapter3" )
        {
        }
        else if (data.pointerCurrentRaycast.gameObject.name =="chapter4" )
        {

        }
    }
}
