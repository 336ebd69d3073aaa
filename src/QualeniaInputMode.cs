/*
 * Decides, per card, which QualeniaInputAssignment applies. Activating turns on the activer list
 * and raises OnActivated. Apply evaluates a card's state and gives the card to the first
 * assignment with that InputState, falling back to defaultAssignment or else to an empty trigger
 * list. Dispose deactivates the mode, so holders of it as an IDisposable can end it.
 * QualeniaInputModeKeyHandler binds a key, optionally requiring Control, to a UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class QualeniaInputModeKeyHandler
{
    public KeyCode key;
    public UnityEvent OnKeyPress;
    public bool ControlKey;
}

public class QualeniaInputMode : MonoBehaviour, IDisposable
{
    public QualeniaInputAssignment[] assignments;
    public QualeniaInputAssignment defaultAssignment;
    public IQualeniaInputStateEvaluator evaluator;
    public GameObjectActiver activer;
    public UnityEvent OnActivated;
    public UnityEvent OnDeactivated;
    public QualeniaInputModeKeyHandler[] keyHandlers;

    public void Awake()
    {
        if (activer == null)
        {
            activer = gameObject.GetComponent<GameObjectActiver>();
        }

        // Empty assignments fall back to child components.
        if (assignments.Length == 0)
        {
            assignments = QualeniaAnimUtils.GetChildren<QualeniaInputAssignment>(gameObject);
        }
    }

    public void Activate(QualeniaCardSystem cardSystem, Func<GameObject, string> evaluator)
    {
        // Uses the given function instead of EvaluateState for every non-null card.
        Activate();
        foreach (var go in cardSystem.AllGameObjects)
        {
            Assign(go, evaluator(go));
        }
    }

    public virtual void Activate()
    {
        if (activer != null)
        {
            activer.SetListActive(true);
        }

        OnActivated.Invoke();
    }

    public virtual void Deactivate()
    {
        if (activer != null)
        {
            activer.SetListActive(false);
        }

        OnDeactivated.Invoke();
    }
    
    public virtual string EvaluateState(GameObject o)
    {
        if (evaluator == null)
        {
            // A card under "Hand" yields "Hand" and matches the assignment with InputState "Hand";
            // root objects yield "NoParent".
            if (o.transform.parent == null)
            {
                return "NoParent";
            }
            return o.transform.parent.gameObject.name;
        }
        
        return evaluator.EvaluateState(o);
    }

    public void Assign(GameObject o, string state)
    {
        foreach (var assignment in assignments)
        {
            if (assignment.InputState == state)
            {
                assignment.target = o;
                assignment.Assign();
                return;
            }
        }

        if ( defaultAssignment != null )
        {
            defaultAssignment.target = o;
            defaultAssignment.Assign();
        } else {
            // With no match and no default, the card's triggers are cleared to an empty array.
            var flex = o.GetComponent<FlexEventTrigger>();
            if ( flex != null ) {
                flex.triggers = new MonoBehaviour[0];
            }
        }
    }

    public void Apply(GameObject o)
    {
        if (o == null)
        {
            throw new ArgumentNullException("o");
        }

        string state = EvaluateState(o);
        Assign(o, state);
    }

    /// <summary>
    /// Both look up the first QualeniaCardSystem in the scene, so the change is queued like any
    /// other mode change.
    /// </summary>
    public void PushInputMode()
    {
        var cs = FindObjectOfType<QualeniaCardSystem>();
        cs.PushInputMode(this);
    }

    public void PopInputMode()
    {
        var cs = FindObjectOfType<QualeniaCardSystem>();
        cs.PopInputMode();
    }

    /// <summary>
    /// Returns true when Control is not required; otherwise either Control key must be held.
    /// </summary>
    private bool IsControl(bool controlkey)
    {
        if (!controlkey)
            return true;

        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    public virtual void HandleKeys()
    {
        foreach (var h in keyHandlers)
        {
            // At most one handler fires per call: the first listed key pressed this frame.
            if (Input.GetKeyDown(h.key) && IsControl(h.ControlKey))
            {
                h.OnKeyPress.Invoke();
                break;
            }
        }
    }

    public void Dispose()
    {
        Deactivate();
    }
}
