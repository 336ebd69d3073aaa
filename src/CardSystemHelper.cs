using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach a card system card to a gameobject
/// </summary>
public class CardSystemHelper : MonoBehaviour
{
	/// <summary>
	/// Prefab of the card.
	/// </summary>
	public GameObject cardPrefab;
	
	/// <summary>
	/// Target card system
	/// </summary>
	public QualeniaCardSystem cardSystem;
	
	/// <summary>
	/// Input target
	/// </summary>
	public GameObject inputTarget;
	
	/// <summary>
	/// When moving cards, this is how it moves and timing
	/// </summary>
	public SeqAnim.Mode moveCardsMode;
	public float moveCardsTiming;

	public void SetTarget(GameObject atarget)
	{
		inputTarget = atarget;
	}
	
	public void MoveCards(string srcloc, string dest)
	{
		cardSystem.animController.Add(new SpawnAnim(
			delegate()
			{
				var scroller = cardSystem.GetScroller(srcloc);
				var currentlyContains = new List<GameObject>(scroller.elements);
				var seq = new MoveCardAnim();
				seq.delay = moveCardsTiming;
			
				foreach (var o in currentlyContains) {
					seq.AddMove(o, cardSystem.GetScroller(dest), -1, cardSystem);
				}
				return seq;
			}, "Move Cards " + srcloc + " to " + dest
		));
	}
}
