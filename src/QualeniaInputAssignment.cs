/*
 * One named rule of an input mode. When chosen for a card, it records the card as target, replaces
 * the card's FlexEventTrigger triggers with the flexEvents array, and raises OnAssignTarget.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class QualeniaInputAssignment : MonoBehaviour
{
    [HeaderAttribute("Internal")]
    public GameObject target = null;
    public string InputState;
    public bool InputStateIsName = true;
    public MonoBehaviour[] flexEvents;

    [Serializable]
    public class TargetEvent : UnityEvent<GameObject>
    {
    };

    public TargetEvent OnAssignTarget;

    public void Awake()
    {
        // This overwrites any serialized InputState with the GameObject name.
        if (InputStateIsName)
        {
            InputState = name;
        }
    }

    public virtual void Assign()
    {
        var flex = target.GetComponent<FlexEventTrigger>();
        if (flex != null)
        {
            flex.triggers = flexEvents;
        }

        OnAssignTarget.Invoke(target);
    }
}
