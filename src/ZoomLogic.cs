/*
 * Handles a click on a card. When no card list is zoomed, cards in decks, the remote hand, the
 * abjured pile and discard piles open the matching pile view instead. Other clicks may activate a
 * card's single ChoiceAbility directly. Otherwise the card is zoomed, either through the
 * HandleZoom event or through zoomCardScript, which is given the neighbouring cards to browse.
 */
using System;
using CthulhuRealmsCore;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ZoomLogic : MonoBehaviour
{
    [Serializable]
    public class ZoomLogicEvent : UnityEvent<GameObject> { }
    public ZoomLogicEvent HandleZoom;
    public bool HandleAbilityInput;
    public ZoomCardScript zoomCardScript;

    public void Zoom(GameObject target)
    {
        CardScript cardScript = target.GetComponent<CardScript>();

        // Only objects with a CardScript can be zoomed; any other object throws.
        if (cardScript == null)
            throw new UnityException("Invalid target for zoom: no cardscript");

        var gc = cardScript.gameCard;
        var battleBoard = FindObjectOfType<BattleBoard>();
        var showCards = battleBoard.showCardsHelper;
        var gs = battleBoard.gameController.State;

        if (!showCards.zoomed)
        {
            if (gc.Player == gs.RemotePlayer && gc.Location == CardLocation.Deck)
            {
                battleBoard.ShowRemoteDeck();
                return;
            }

            // Cards in the remote hand also open the remote deck view.
            if (gc.Player == gs.RemotePlayer && gc.Location == CardLocation.PlayerHand)
            {
                battleBoard.ShowRemoteDeck();
                return;
            }

            if (gc.Player == gs.LocalPlayer && gc.Location == CardLocation.Deck)
            {
                battleBoard.ShowLocalDeck();
                return;
            }

            if (gc.Location == CardLocation.Abjured)
            {
                battleBoard.ShowAbjured();
                return;
            }

            if (gc.Player == gs.LocalPlayer && gc.Location == CardLocation.DiscardPile)
            {
                // A lone card in the local discard scroller with no zoomCardScript is zoomed
                // directly; with two or more cards, the discard view opens instead.
                var sc = battleBoard.cardSystem.GetScroller("Local.Discard");
                if (sc.elements.Count == 1 && zoomCardScript == null)
                    // the case of zooming the "main" character by clicking it
                    HandleZoom.Invoke(target);
                else
                    battleBoard.ShowLocalDiscard();
                return;
            }

            if (gc.Player == gs.RemotePlayer && gc.Location == CardLocation.DiscardPile)
            {
                battleBoard.ShowRemoteDiscard();
                return;
            }
        }

        if (HandleAbilityInput)
        {
            if (HandleAbility(gc))
                return;
        }

        if (zoomCardScript == null)
        {
            HandleZoom.Invoke(target);
        }
        else
        {
            // Inside an open list, the zoom browses that list's scroller.
            if (showCards.zoomed)
            {
                zoomCardScript.ZoomTarget(target, showCards.scroller);
            }
            else
            {
                // Initiates and available cards are browsed together, initiates first, through
                // each card's view object, so each one needs a CardScript view.
                if (gc.Location == CardLocation.Available || gc.Location == CardLocation.Initiates)
                {
                    var list = battleBoard.gameController.State.Initiates
                        .Concat(battleBoard.gameController.State.Available)
                        .ToList();
                    var cardObjects = list.Select(x => (x.ViewObject as CardScript).gameObject).ToList();
                    zoomCardScript.ZoomTarget(target, cardObjects);
                }
                else
                {
                    // Other cards browse the nearest scroller above them, or are zoomed alone if
                    // there is none.
                    var parentScroller = target.GetComponentInParent<QualeniaBaseScroller>();
                    
                    if (parentScroller != null)
                        zoomCardScript.ZoomTarget(target, parentScroller);
                    else
                        zoomCardScript.ZoomTarget(target);
                }
            }
        }
    }

    /// <summary>
    /// Returns null as soon as a second non-abjure ability turns up. For example, one choice
    /// ability plus one abjure ability returns the choice, while a lone non-choice ability returns
    /// null.
    /// </summary>
    Ability SingleAbility(IGameCard gc)
    {
        Ability ab = null;
        foreach (var a in gc.AvailableAbilities)
        {
            if (a.Abjure) continue;
            if (ab != null) return null;
            ab = a;
        }
        if (ab is ChoiceAbility) return ab;
        return null;
    }

    bool HandleAbility(IGameCard gc)
    {
        var ab = SingleAbility(gc);
        if (ab != null)
        {
            FindObjectOfType<AbilityInput>().ActivateAbility(ab);
            return true;
        }
        return false;
    }
}
