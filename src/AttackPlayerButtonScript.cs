/*
 * Shows the attack-player button, labelled with the local player's attack, when the controller
 * allows attacking the player; otherwise it hides the button with or without an error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackPlayerButtonScript : MonoBehaviour {

    public BattleBoard board;
    public GameObject attackBtn;
    public Text attackText;
    public Text invalidText;

    public void Activate() {
        var attack = board.gameController.State.LocalPlayer.Attack;

        // With no attack, the button hides with no message, before the controller is asked.
        if (attack <= 0) {
            attackBtn.SetActive(false);
            invalidText.text = string.Empty;
            return;
        }

        bool canAttackPlayer = false;
        board.gameController.GetValidAttacks(out canAttackPlayer);

        // if the player can be attacked, offer the attack
        if (canAttackPlayer) {

            attackBtn.SetActive(true);
            attackText.text = "Attack for " + attack;
            invalidText.text = string.Empty;
        }
        // otherwise print an error message
        else {
            attackBtn.SetActive(false);
            invalidText.text = "Must attack sanctuary first";
        }
    }
}
