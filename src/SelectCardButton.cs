/*
 * Shows this button only for cards the select-card input mode accepts. Pressing it pops the card
 * system's input mode and then force-selects the stored card.
 */
using UnityEngine;
using CthulhuRealmsCore;

public class SelectCardButton : MonoBehaviour {
    public GameObject target;
    public SelectCardInputMode inputMode;

    private bool IsPlayable(IGameCard o) {
        return true;
    }

    public void SetTarget(GameObject o) {
        target = o;
        gameObject.SetActive(inputMode.IsSelectable(o));
    }

    public void SelectCard() {
        FindObjectOfType<QualeniaCardSystem>().PopInputMode();
        inputMode.ForceSelectCard(target);
    }
}
