/*
 * Drives the attack button and its message for a selected card. SetTarget takes the card from the
 * object's CardScript and checks it against the controller's valid attacks. For an opposing
 * location in play, it weighs the location's sanity level against the local player's attack to
 * pick a message. AttackTarget then hands the stored target to the BattleBoard, so SetTarget must
 * run first.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class AttackCardButton : MonoBehaviour {

	public IGameCard target;
	public GameObject btn;
    public Text invalidText;

    [System.NonSerialized]
    private BattleBoard mBoard;
    /// <summary>
    /// The board is found once with FindObjectOfType and cached; the lookup repeats only while the
    /// cached value compares equal to null.
    /// </summary>
    private BattleBoard board {
        get {
            if (mBoard == null) {
                mBoard = FindObjectOfType<BattleBoard>();
            }
            return mBoard;
        }
    }

    private bool IsAttackable(IGameCard o) {
        bool canAttackPlayer;
        // Only the target list is used here, and cards match by reference.
        var validTargets = board.gameController.GetValidAttacks(out canAttackPlayer);

        foreach (var target in validTargets) {
            if (target == o) {
                return true;
            }
        }
        return false;
    }

    public void SetTarget(GameObject o) {
        this.target = o.GetComponent<CardScript>().gameCard;

        var attackable = IsAttackable(target);

        Location l = null;

        if (target.Card.Type == CardType.Location &&
                target.Player == board.gameController.State.RemotePlayer &&
                target.Location == CardLocation.Locations) {

            l = target.Card as Location;
        }

        var mightBeAttackableIfMoreSanityLostThisTurn = l != null;
        // For example, sanity level 3 against attack 5 gives the nexus message, and against attack
        // 2 gives the sanity-loss message.
        var hasEnoughAttack = mightBeAttackableIfMoreSanityLostThisTurn &&
            l.SanityLevel <= board.gameController.State.LocalPlayer.Attack;

        // if the card is attackable, show attack text
        if (attackable) {
            btn.SetActive(true);
            invalidText.text = string.Empty;
        }
        // an opposing location that cannot be attacked yet gets an error message
        else if (!attackable && mightBeAttackableIfMoreSanityLostThisTurn && hasEnoughAttack) {
            btn.SetActive(false);
            invalidText.text = "Must attack nexus first";
        }
        else if (!attackable && mightBeAttackableIfMoreSanityLostThisTurn) {
            btn.SetActive(false);
            invalidText.text = "Need more sanity loss";
        }
        else {
            btn.SetActive(false);
            invalidText.text = string.Empty;
        }
    }

    public void AttackTarget() {
		FindObjectOfType<BattleBoard>().AttackCard(target);
	}

}
