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
                o.transform.SetParent(r.transform, false);
                break;
            }
        }
    }

    public void Reparent(string c) {
        if (target == null) {
            target = this.gameObject;
        }
        Reparent(target, c);
    }

    public void Switch() {
        if (target == null) {
            target = this.gameObject;
        }
        for (int i = 0; i < items.Length; i++) {
            if (target.transform.parent.gameObject == items[i].transform.gameObject) {
                Reparent(items[(i + 1) % items.Length].condition);
                return;
            }
        }
    }

    public string CurrentCondition {
        get {
            if (target == null) {
                target = this.gameObject;
            }
            var parent = target.transform.parent;
            var item = items.FirstOrDefault((ConditionalReparenterItem c) => c.transform == parent.transform);
            if (item != null) {
                return item.condition;
            }
            return null;
        }
    }
}
