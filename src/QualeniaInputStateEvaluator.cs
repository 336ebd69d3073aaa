/*
 * Classifies a card by its parent's name, or "NoParent" when it has none.
 */
using UnityEngine;

public class QualeniaInputStateEvaluator : MonoBehaviour {
    public virtual string EvaluateState(GameObject o)
    {
        if (o.transform.parent == null)
        {
            return "NoParent";
        }
        return o.transform.parent.gameObject.name;
    }
}
