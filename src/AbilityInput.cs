/*
 * Turns an ability picked on the board into an activation. Targeted abilities switch the card
 * system to card selection, and choice abilities switch to a choice mode whose pick re-enters this
 * method. All other abilities activate at once. Every path ends in board.ActivateAbility with a
 * map from the ability to its chosen cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CthulhuRealmsCore;
using com.belvaro;

public class AbilityInput : MonoBehaviour
{
    public BattleBoard board;
    public SelectCardInputMode selectCardInputMode;
    public SelectChoiceInputMode selectChoiceInputMode;

    

    public void ActivateAbility(Ability ab)
    {
        if (ab is SelectCardAbility)
        {
            // Offers the cards the controller reports as targetable by this ability, and
            // cancelling restores standard input. On confirmation, the picked card objects are
            // converted back to game cards, the card list is zoomed out and the ability is
            // activated with them.
            selectCardInputMode.Ready(1, 1,
                new List<IGameCard>(board.gameController.GetTargetableCards((ab as SelectCardAbility))),
                ab.GetDescription(),                
                ()=> board.standardInput(),
                (x) => 
                {
                    Dictionary<Ability, IList<IGameCard>> args = new Dictionary<Ability,IList<IGameCard>>();
                    List<IGameCard> cards = new List<IGameCard>();
                    foreach (GameObject card in x)
                    {
                        cards.Add(card.GetComponent<CardScript>().gameCard);                        
                    }
                    args[ab] = cards;
                    FindObjectOfType<ShowCardListScript>().ZoomOut();
                    board.ActivateAbility(args);
                } );

            // Only these target kinds reposition the selection mode; other targeted abilities call
            // neither move method.
            if (ab is DrawDiscardCardAbility || ab is AbjureCardAbility || ab is AcquireAbjuredCardAbility)
            {
                selectCardInputMode.MoveTop();
            }
            else if (ab is DestroyLocationAbility)
            {
                selectCardInputMode.MoveBottom();
            }

            board.cardSystem.SetInputMode(selectCardInputMode);
        }
        else if (ab is ChoiceAbility)
        {
            ChoiceAbility cab = ab as ChoiceAbility;
            //show card image
            //show choices

            List<Ability> choices = new List<Ability>();
            foreach (Ability a in cab.Choices)
                choices.Add(a);
            
            // The card's view object must be a CardScript, or reading Art fails.
            Texture art = (ab.Card.ViewObject as CardScript).Art;
            selectChoiceInputMode.cardImage.texture = art;
            selectChoiceInputMode.AbChoices = choices.ToArray();
            // A picked choice is fed back into ActivateAbility, so a choice that itself needs a
            // target enters card selection next.
            selectChoiceInputMode.OnChoice = (ability) => ActivateAbility(ability);
            selectChoiceInputMode.OnCancel = () => board.standardInput();
            board.cardSystem.SetInputMode(selectChoiceInputMode);
        }
        else
        {
            // Untargeted abilities are activated with an empty card list under their key.
            Dictionary<Ability, IList<IGameCard>> args = new Dictionary<Ability, IList<IGameCard>>();
            args[ab] = new List<IGameCard>();
            board.ActivateAbility(args);
        }

    }
}
