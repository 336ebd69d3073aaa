/*
 * Event data that carries the reason a purchase system failed to initialize.
 */
using UnityEngine.Purchasing;
using System;

public class IAPurchaseInitEventArgs : EventArgs {

	public IAPurchaseInitEventArgs ( InitializationFailureReason error ) {
		this.error = error;
	}

	public InitializationFailureReason error {
		get; private set;
	}
}
