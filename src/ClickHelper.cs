/*
 * When the mouse is released over this object's collider, raises OnClick with this GameObject.
 */
using UnityEngine;

public class ClickHelper : MonoBehaviour {
    public DragHandler.TargetEvent OnClick;
    
    void OnMouseUp() {
        OnClick.Invoke(this.gameObject);
    }
}
