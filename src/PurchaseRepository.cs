/*
 * Stores whether the purchase was made as a boolean user preference under a fixed key and logs
 * each change as a warning.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using com.belvaro;

public class PurchaseRepository
{
    private const string purchaseKey = "purchased";
    public bool IsPurchased() => new UserPrefBool(purchaseKey, true).Value;

    public void SetPurchased(ObscuredBool purchased)
    {
        new UserPrefBool(purchaseKey, true).Value = purchased;
        QualeniaLogger.LogWarning("SetPurchased:" + purchased);
    }
}
