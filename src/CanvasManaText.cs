/*
 * Writes the current player's conjuring power into the child Text each time Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasManaText : MonoBehaviour
{
    public void Refresh()
    {
        var mana = FindObjectOfType<BattleBoard>().gameController.State.CurrentPlayer.ConjuringPower;
        GetComponentInChildren<Text>().text = mana.ToString();
    }
}
