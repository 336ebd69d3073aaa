/*
 * Event data that carries the product from a completed purchase.
 */
using UnityEngine.Purchasing;
using System;

public class IAPurchaseDoneEventArgs : EventArgs {

	public IAPurchaseDoneEventArgs ( Product product ) {
		this.product = product;
	}

	public Product product {
		get; private set;
	}
}
