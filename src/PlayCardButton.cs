/*
 * Shows a play button for the card object it is pointed at, and plays that card on the battle
 * board when pressed.
 */
using UnityEngine;
using CthulhuRealmsCore;

public class PlayCardButton : MonoBehaviour {
    public IGameCard target;
    public GameObject btn;
    /// <summary>
    /// A card is playable only while it is in the player's hand and the current player is the local
    /// player.
    /// </summary>
    private bool IsPlayable(IGameCard o) {
        if (o.Location != CardLocation.PlayerHand) {
            return false;
        }
        BattleBoard b = FindObjectOfType<BattleBoard>();
        if (b.gameController.State.CurrentPlayer != b.gameController.State.LocalPlayer) {
            return false;
        }
        return true;
    }
    public void SetTarget(GameObject o) {
        CardScript cs = o.GetComponent<CardScript>();
        // For a card copy the button is hidden and target is left as it was from the previous
        // call.
        if (cs.IsCardCopy) {
            btn.SetActive(false);
        } else {
            target = cs.gameCard;
            btn.SetActive(IsPlayable(target));
        }
    }
    public void PlayTarget() {
        BattleBoard b = FindObjectOfType<BattleBoard>();
        b.PlayCard(target);
    }
}
