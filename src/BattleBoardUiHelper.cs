/*
 * Routes UI events to the board: each call stores the clicked object as target, reads the game
 * card from its CardScript and asks the board to play or acquire that card.
 */
using CthulhuRealmsCore;
using UnityEngine;

public class BattleBoardUiHelper : MonoBehaviour
{
    public BattleBoard battleBoard;
    public GameObject target;

    public void SetTarget(GameObject t)
    {
        target = t;
    }

    public IGameCard GetCard()
    {
        return target.GetComponent<CardScript>().gameCard;
    }

    public void PlayCard(GameObject o)
    {
        SetTarget(o);
        battleBoard.PlayCard(GetCard());
    }

    public void AcquireCard(GameObject o)
    {
        SetTarget(o);
        battleBoard.AcquireCard(GetCard());
    }
}
