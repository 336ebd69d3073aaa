using com.belvaro;
using Steamworks;
using UnityEngine;

/// <summary>
/// A Unity component holding a Steam app id and a purchase repository.
/// </summary>
public class SteamPurchaseChecker : MonoBehaviour
{
    public string steamAppId;
    private readonly PurchaseRepository repository = new PurchaseRepository();
}
