/*
 * Copies its own enabled state to a target behaviour, in the editor as well as in play mode, so
 * toggling this component toggles the target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BehaviorEnabler : MonoBehaviour {
    public MonoBehaviour target;

    public void OnEnable() {
        if (target != null) {
            target.enabled = true;
        }
    }
    
    public void OnDisable() {
        if (target != null) {
            target.enabled = false;
        }
    }
}
