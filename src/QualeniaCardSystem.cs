/*
 * Holds the card scrollers, enumerates their cards and queues input-mode changes. Awake fills
 * empty scrollers and transitions arrays from children and indexes scrollers by GameObject name.
 * Each input-mode method hands a closure to animController instead of calling InputModeManager
 * directly, so the change happens when animController runs it. QualeniaInputMode instances are
 * wrapped so that activating a mode also applies it to every card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using com.belvaro;
using qualenia.cardsystem;

public class QualeniaCardSystem : MonoBehaviour
{
    public QualeniaBaseScroller[] scrollers;
    public QualeniaAnimHelper animController;
    public QualeniaScrollerTransition[] transitions;
    public UnityEvent preDeactivateInputMode;

    private Dictionary<string, QualeniaBaseScroller> mScrollerLookup = new Dictionary<string, QualeniaBaseScroller>();
    public QualeniaLog mLog = QualeniaLogger.GetLog("wwgcardsystem");
    private InputModeManager mInputModeManager = new InputModeManager();
    
    private void Awake()
    {
        if ( scrollers.Length == 0 ) {
            scrollers = gameObject.GetComponentsInChildren<QualeniaBaseScroller>(true);
        }
        
        if ( transitions.Length == 0 ) {
            transitions = QualeniaAnimUtils.GetChildren<QualeniaScrollerTransition>(gameObject);
        }

        foreach (var scroller in scrollers)
        {
            // Duplicate names overwrite, so the last scroller with a name wins.
            mScrollerLookup[scroller.gameObject.name] = scroller;
        }
    }

    public QualeniaBaseScroller GetScroller(string name)
    {
        if (!mScrollerLookup.ContainsKey(name))
        {
            QualeniaLogger.LogError($"[QualeniaCardSystem] [GetScroller] scroller '{name}' not found");
            return null;
        }

        return mScrollerLookup[name];
    }
    
    /// <summary>
    /// Changes only the name lookup; EachCard and AllGameObjects still walk the scrollers array.
    /// </summary>
    public void SetScroller(string name, QualeniaBaseScroller scroller) {
        mScrollerLookup[name] = scroller;
    }

    /// <summary>
    /// Skips null slots, as AllGameObjects does; that property yields lazily, so each enumeration
    /// reads the current elements.
    /// </summary>
    public void EachCard(Action<GameObject> act)
    {
        foreach (var s in scrollers)
        {
            foreach (var card in s.elements)
            {
                if (card == null)
                {
                    continue;
                }

                act(card);
            }
        }
    }

    public IEnumerable<GameObject> AllGameObjects
    {
        get
        {
            foreach (var scroller in scrollers)
            {
                foreach (var el in scroller.elements)
                {
                    if (el != null)
                    {
                        yield return el;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame. The cards stay in the scrollers' elements,
    /// then compare equal to null and are skipped.
    /// </summary>
    public void DestroyCards()
    {
        EachCard(x => Destroy(x));
    }

    public InputModeManager InputManager
    {
        get { return mInputModeManager; }
    }

    /// <summary>
    /// Returns a factory that activates m, applies it to every current card and returns m as the
    /// IDisposable, whose Dispose deactivates it.
    /// </summary>
    private static Func<IDisposable> inputModeBridge(QualeniaCardSystem cs, QualeniaInputMode m)
    {
        return () =>
        {
            m.Activate();
            cs.EachCard(x => m.Apply(x));
            
            return m;
        };
    }

    public void PushInputMode(QualeniaInputMode m)
    {
        animController.Add(() => mInputModeManager.Push(inputModeBridge(this, m), m.name));
    }

    public void PushInputMode(Func<IDisposable> m, string name)
    {
        animController.Add(() => mInputModeManager.Push(m, name));
    }

    public void PopInputMode()
    {
        animController.Add(() =>
        {
            mLog.Log("Popping input mode");
            mInputModeManager.Pop();
        });
    }

    public void RefreshInputMode()
    {
        animController.Add(() => mInputModeManager.Refresh());
    }

    public void RefreshInputMode(Func<IDisposable> m)
    {
        animController.Add(() => mInputModeManager.Refresh(m));
    }

    public void SetInputMode(QualeniaInputMode m)
    {
        animController.Add(() => mInputModeManager.Reset(inputModeBridge(this, m), m.name));
    }

    public void SetInputMode(Func<IDisposable> m, string name)
    {
        animController.Add(() => mInputModeManager.Reset(m, name));
    }
}
