/*
 * Input mode for choosing between minTargets and maxTargets cards from a list of valid targets.
 * Ready sets the limits, targets, description and callbacks, and clears any earlier selection.
 * SelectCard toggles a card and calls cardSystem.RefreshInputMode. Activate updates the select
 * button and moves each valid target to its destination, shifting selected ones by
 * SelectedCardDelta. Select and Cancel first return all valid targets to their unshifted
 * destinations, then call the matching callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;


public class SelectCardInputMode : QualeniaInputMode {
    public Action<IEnumerable<GameObject>> OnSelect;
    public Action OnCancel;
	public List<GameObject> selectedCards = new List<GameObject>();
	public int minTargets;
    public int maxTargets;
    public List<IGameCard> ValidTargets;
    public QualeniaCardSystem cardSystem;
    public TextMeshProUGUI textDesc;
    public Button selectButton;
    public Button cancelButton;

    public GameObject selectCardPanel;
    public GameObject anchorTop;
    public GameObject anchorBottom;

    public Vector3 SelectedCardDelta;

    public void Ready(int min, int max, List<IGameCard> valids, string desc, Action cancel, Action<IEnumerable<GameObject>> sel) {
        minTargets = min;
        maxTargets = max;
        ValidTargets = valids;
        textDesc.text = desc;
        OnCancel = cancel;
        OnSelect = sel;
		selectedCards.Clear();
        // A null cancel callback hides the cancel button, since Cancel would have nothing to call.
        cancelButton.gameObject.SetActive(OnCancel != null);
    }

	
    public bool IsSelectable(GameObject o) {
        IGameCard card = o.GetComponent<CardScript>().gameCard;
        if (card == null) {
            return false;
        }
        return ValidTargets.Contains(card);
    }

    public override string EvaluateState(GameObject o) {
        if (selectedCards.Contains(o)) {
            return "Selected"; // check this first
        }
        CardScript cs = o.GetComponent<CardScript>();
        IGameCard card = cs.gameCard;
        if (card == null) {
            return "NotViewable";
        }
        if (ValidTargets.Contains(card)) {
            return "Selectable";
        }
        // A remote player's deck and hand cards are hidden, the local player's deck is hidden but
        // their hand stays viewable, and anything else not valid is "Viewable".
        if (card.Player != null && card.Player.IsRemotePlayer) {
            if (card.Location == CardLocation.Deck || card.Location == CardLocation.PlayerHand) {
                return "NotViewable";
            }
        }
        if (card.Player != null && card.Player.IsLocalPlayer) {
            if (card.Location == CardLocation.Deck) {
                return "NotViewable";
            }
        }
        return "Viewable";
    }

    public override void Activate() {
        base.Activate();
        // With minTargets 2 and one card chosen, the button is disabled and shows "-". With two
        // chosen it reads "Select 2". With exactly one chosen and min at most 1, it names that
        // card.
        if (selectedCards.Count >= minTargets) {
            selectButton.interactable = true;
            string label;
            if (selectedCards.Count == 1) {
                label = "Select " +  selectedCards[0].GetComponent<CardScript>().gameCard.Card.Name;
            } else {
                label = "Select " + selectedCards.Count;
            }
            selectButton.GetComponentInChildren<TextMeshProUGUI>().text = label;
        } else {
            selectButton.interactable = false;
            selectButton.GetComponentInChildren<TextMeshProUGUI>().text = "-";
        }
        MoveLocs();
    }

    void DeselectCard(GameObject o) {
        selectedCards.Remove(o);
        // Subtracts the selection offset from the card's current position rather than its
        // destination.
        o.transform.position -= SelectedCardDelta;
    }

    /// <summary>
    /// Unlike SelectCard, this never deselects a card that is already chosen and does not refresh
    /// the card system.
    /// </summary>
    public void ForceSelectCard(GameObject o) {
        if (!selectedCards.Contains(o))  {
            // When the selection is full, the oldest picks are dropped first; with maxTargets 1,
            // choosing a new card replaces the current one.
            while (selectedCards.Count >= maxTargets) {
                DeselectCard(selectedCards[0]);
            }
            selectedCards.Add(o);
        }
    }
   
	public void SelectCard(GameObject o) {
        if (selectedCards.Contains(o)) {
			DeselectCard(o);
        } else {
			while(selectedCards.Count >= maxTargets) {
				DeselectCard(selectedCards[0]);
			}
			selectedCards.Add(o);
		}
        Debug.Log("SelectCard() " + o.name + " n=" + selectedCards.Count);
        cardSystem.RefreshInputMode();
	}

    public void Select() {
        ResetLocs();
        OnSelect(selectedCards);
    }

    public void Cancel() {
        ResetLocs();
        OnCancel();
    }

    public void MoveTop() {
        selectCardPanel.transform.SetParent(anchorTop.transform, false);
    }

    public void MoveBottom() {
        selectCardPanel.transform.SetParent(anchorBottom.transform, false);
    }

    public void Min() {
        // Swaps the panel to the other anchor: from the top anchor it moves to the bottom, and
        // from any other parent it moves to the top.
        GameObject x = (selectCardPanel.transform.parent == anchorTop.transform) ? anchorBottom : anchorTop;
        selectCardPanel.transform.SetParent(x.transform, false);
    }

    private void ResetLocs() {
        foreach (IGameCard target in ValidTargets) {
            CardScript cs = target.ViewObject as CardScript;
            GameObject obj = cs.gameObject;
            cs.Destination.SetTransform(obj.transform);
        }
    }

    private void MoveLocs() {
        foreach (IGameCard target in ValidTargets) {
            CardScript cs = target.ViewObject as CardScript;
            GameObject obj = cs.gameObject;
            if (selectedCards.Contains(obj)) {
                cs.Destination.Translate(SelectedCardDelta).SetTransform(obj.transform);
            } else {
                cs.Destination.SetTransform(obj.transform);
            }
        }
    }

}
