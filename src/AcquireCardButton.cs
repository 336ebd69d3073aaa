/*
 * Shows the acquire button for a selected card only when all of these hold: the card is in
 * Available or Initiates, it is the local player's turn, and the controller allows the purchase.
 * Pressing the button asks the battle board to acquire the card.
 */
using UnityEngine;
using CthulhuRealmsCore;

public class AcquireCardButton : MonoBehaviour 
{
	public IGameCard target;
	public GameObject btn;
	

	bool IsAcquirable(IGameCard o)
	{
        if (o.Location != CardLocation.Available && o.Location != CardLocation.Initiates)
        {
            return false;
        }

        BattleBoard bb = FindObjectOfType<BattleBoard>();
        if (bb.gameController.State.CurrentPlayer != bb.gameController.State.LocalPlayer)
        {
            return false;
        }
        return bb.gameController.CanAcquireCard(o);
	}
	
	public void SetTarget(GameObject o){
		  
        target = o.GetComponent<CardScript>().gameCard;
        btn.SetActive(IsAcquirable(target));
	}
		
	
	
	public void AcquireTarget()
	{
		FindObjectOfType<BattleBoard>().AcquireCard(target);
	}
}
