/*
 * Disposable that runs a supplied action each time Dispose is called, or does nothing when built
 * without one.
 */
using System;
using UnityEngine;

public class EmptyDisposable : IDisposable {
    private Action disposeAction;
    public EmptyDisposable() {
        disposeAction = () => { };
    }
    /// <summary>
    /// act must be non-null, because Dispose invokes it directly.
    /// </summary>
    public EmptyDisposable(Action act) {
        disposeAction = act;
    }
    public void Dispose() {
        disposeAction();
    }
}
