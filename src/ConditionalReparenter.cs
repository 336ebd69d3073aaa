/*
 * Moves a GameObject under one of several configured parents, chosen by a condition string. It can
 * also step to the next parent in the list, or report which condition the current parent matches.
 * Reparent and Switch both use the first item whose condition matches. Target falls back to this
 * object when none is set.
 */
using System;
using System.Linq;
using UnityEngine;
using com.belvaro;

public class ConditionalReparenter : MonoBehaviour {

    [Serializable]
    public class ConditionalReparenterItem {
        public string condition;
        public Transform transform;
    }

    public GameObject target;
    public ConditionalReparenterItem[] items;

    public void Reparent(GameObject o, string c) {
        foreach (var r in items) {
            if (r.condition == c) {
                QualeniaLogger.Log("Reparenting " + o.name + " to " + c);
                // worldPositionStays is false, so the object keeps its local position, rotation
                // and scale values under the new parent.
                o.transform.SetParent(r.transform, false);
                break;
            }
        }
    }

    // Without a target set, the reparenter moves its own object.
    GameObject Target {
        get {
            if (target == null) {
                target = this.gameObject;
            }
            return target;
        }
    }

    public void Reparent(string c) {
        Reparent(Target, c);
    }

    public void Switch() {
        // Nothing happens when the current parent is not one of the items' transforms.
        for (int i = 0; i < items.Length; i++) {
            if (Target.transform.parent.gameObject == items[i].transform.gameObject) {
                // Moves to the next item and wraps: with three items and the parent at index 2,
                // the next is index 0. The move goes through the condition string, so if two items
                // share a condition, the first of them is used.
                Reparent(items[(i + 1) % items.Length].condition);
                return;
            }
        }
    }

    public string CurrentCondition {
        get {
            var parent = Target.transform.parent;
            // Returns the first item whose transform is the current parent, or null when no item
            // matches.
            var item = items.FirstOrDefault((ConditionalReparenterItem c) => c.transform == parent.transform);
            if (item != null) {
                return item.condition;
            }
            return null;
        }
    }
}
