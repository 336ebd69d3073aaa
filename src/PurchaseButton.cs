/*
 * Button that stays locked until the game is purchased, unless ignorePurchase is set. A locked
 * click opens the purchase screen instead of running the button's own click handlers.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class PurchaseButton : Button
{
    public UiNavManager navManager;
    private readonly PurchaseRepository repository = new PurchaseRepository();

    public bool ignorePurchase = false;

    public UnityEngine.GameObject locker;

    protected override void Start()
    {
        base.Start();
        // The lock overlay is set only once at Start, so a purchase made later is not reflected
        // until the button starts again.
        locker.SetActive(Locked);
    }

    private bool Locked 
    {
        get { return !LoginInfo.Instance.Purchased && !ignorePurchase; }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (Locked)
        {
            navManager.PushScreen("PurchaseScreen");
            // Returning before the base call keeps the button's own onClick from firing while it
            // is locked.
            return;
        }
        
        base.OnPointerClick(eventData);
    }
}
