/*
 * Fills a text field with the battle board's game log each time the panel is enabled.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class GameLogUI : MonoBehaviour
{
    public BattleBoard battleboard;
    public Text logText;

    public GameLogUI()
    {

    }

    void OnEnable()
    {
        logText.text = battleboard.gameController.GetGameLog();
    }

}
