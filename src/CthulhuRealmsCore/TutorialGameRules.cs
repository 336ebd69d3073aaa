/*
 * Drives a scripted tutorial from mission data. Setup deals named cards into the center row, each
 * player's deck, play area, hand and discard pile, and arranges the general deck, while the usual
 * first hands are not dealt. Each time a human player is due to give input, the scripted player
 * action of the current step is done for them. The enumerator then advances and the next step's
 * actions run. An EndTurn step marks the tutorial ended and forces a turn end, after which input
 * is normal; during AI turns the view waits for input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class TutorialGameRules : CampaignGameRulesBase
    {
        private IEnumerator<Step> steps;

        public TutorialGameRules(MissionData data) : base(data)
        {
        }

        public override void DealAvailable()
        {
            // Center-row cards are dealt one by one by name, in script order.
            var cards = MissionData.Tutorial.Setup.CenterRow;
            foreach (var card in cards)
                Dealer.AsDealer().To(State.Available).Named(CardNameHelper.GetName(card.Name)).Deal(false);

            cards = MissionData.Tutorial.Setup.GeneralDeck;
            foreach (var card in cards)
            {
                // could be some Location that should be atop of the deck
                State.GeneralDeck.Insert(State.GeneralDeck.Count - 1,
                    State.GeneralDeck.FindAndRemove(c => c.Card.Name == card.Name));
            }
        }

        public override void DealSpecial(IGamePlayer player)
        {
            // deck
            var missionPlayer = player.AI == null
                ? MissionData.Players.First(p => !p.Ai)
                : MissionData.Players.First(p => p.Ai);
            var cards = missionPlayer.Deck;
            foreach (var card in cards)
                Dealer.AsDealer().To(player.Deck).Named(CardNameHelper.GetName(card.Name)).Deal(false);

            // cards in play (that are placed on the field)
            cards = player.AI == null ? MissionData.Tutorial.Setup.CardsInPlay : missionPlayer.CardsInPlay;
            foreach (var card in cards)
            {
                if (card.Name == "Goon")
                {
                    Dealer.AsDealer().To(State.Played).Named(CardName.Goon).Deal(false);
                    continue;
                }

                if (card.Name == "Follower")
                {
                    Dealer.AsDealer().To(State.Played).Named(CardName.Follower).Deal(false);
                    continue;
                }

                // Other names are looked up in the general deck to learn their type; a location
                // goes to the player's locations, anything else to Played, and names not found
                // there are skipped.
                var generalCard = State.GeneralDeck.FirstOrDefault(c => c.Card.Name == card.Name);
                if (generalCard != null)
                {
                    if (generalCard.Card.Type == CardType.Location)
                        Dealer.AsDealer().To(player.Locations).Named(CardNameHelper.GetName(card.Name)).Deal(false);
                    else
                        Dealer.AsDealer().To(State.Played).Named(CardNameHelper.GetName(card.Name)).Deal(false);
                }
            }

            // Only the base deck is shuffled; cards from DeckDraws are added afterwards and keep
            // their script order.
            Dealer.Shuffle(player.Deck);

            // hand
            cards = missionPlayer.Hand;
            foreach (var card in cards)
                Dealer.AsDealer().To(player.Hand).Named(CardNameHelper.GetName(card.Name)).Deal(false);

            // deck to be drawn (if you are low on cards)
            cards = missionPlayer.DeckDraws;
            foreach (var card in cards)
                Dealer.AsDealer().To(player.Deck).Named(CardNameHelper.GetName(card.Name)).Deal(false);

            // discard
            cards = missionPlayer.DiscardPile;
            foreach (var card in cards)
                Dealer.AsDealer().To(player.Discard).Named(CardNameHelper.GetName(card.Name)).Deal(false);
        }

        public override void DealFirstHand()
        {
        }

        public bool TutorialEnded { get; set; }

        public override void TriggerInput()
        {
            Debug.Log("TriggerInput() tutorial");
            // A player without an AI is the human.
            if (State.CurrentPlayer.AI == null)
            {
                if (TutorialEnded)
                    View.standardInput();
                else
                    PlayNextStep();
            }
            else
            {
                View.WaitForInput();
            }
        }

        public IEnumerator<Step> Steps
        {
            get
            {
                if (steps != null) return steps;
                // A fresh List enumerator sits before the first step, and its Current is null
                // until MoveNext, so the first PlayNextStep call does no player action.
                steps = MissionData.Tutorial.Steps.GetEnumerator();
                return steps;
            }
            set { steps = value; }
        }

        // player action
        public bool ActionStep
        {
            // True when any action in the current step is marked as a player action.
            get { return Steps.Current.Actions.Any(a => a.PlayerAction); }
        }

        public void PlayNextStep()
        {
            // Player action step
            if (Steps.Current != null)
            {
                var message = Steps.Current.Actions.OfType<TutorialActionMessage>().FirstOrDefault();
                // The current step's message names the action to perform for the player; several
                // checks below can match, and each is tested in turn.
                if (message != null && ActionStep)
                {
                    if (message.Action == AllowedAction.SelectCard_Discard)
                    {
                        Dealer.AsBatch().Discard(State.CurrentPlayer.Hand, new List<IGameCard> { message.ActionCard }).ReleaseBatch();
                        // The discard counter is brought to zero the same way the base
                        // DiscardCards does.
                        State.CurrentPlayer.SetPlayerVar(PlayerVariable.DiscardCounter, -State.CurrentPlayer.DiscardCounter);
                    }
                    if (message.Action == AllowedAction.SelectCard_Abjure)
                        AbjureCard(new List<IGameCard> { message.ActionCard });
                    if (message.Action == AllowedAction.SelectCard_AcquireAbjured)
                        Dealer.AsBatch().AcquireAbjured(new List<IGameCard> { message.ActionCard }).ReleaseBatch();
                    if (message.Action == AllowedAction.ActivateAbility)
                        ActivateAbility(message.ActivateAbility, new List<IGameCard>());
                    if (message.Action == AllowedAction.SelectChoice1)
                    {
                        var ability = (ChoiceAbility)message.ActivateAbility;
                        ActivateAbility(ability.Choices[0], new List<IGameCard>());
                    }
                    if (message.Action == AllowedAction.EndTurn)
                    {
                        // Calling base skips this class's EndTurn override, so no step actions run
                        // here. Because TutorialEnded is already set, the TriggerInput at the end
                        // of the base turn end gives standard input to a human.
                        Steps.MoveNext();
                        TutorialEnded = true;
                        base.EndTurn(true);
                        return;
                    }
                    if (message.Action == AllowedAction.Attack || message.Action == AllowedAction.AttackPlayer)
                        Attack(message.ActionCard);
                }
            }

            // Run automated actions
            if (!Steps.MoveNext())
            {
                // game done
                View.EndGame(State.CurrentPlayer, EndGameReason.TutorialEnd);
                return;
            }

            StartNextMove();
        }

        private void StartNextMove()
        {
            var step = Steps.Current;
            if (step != null)
            {
                // Every action of the step runs with these rules as its context.
                foreach (var action in step.Actions)
                    action.Execute(this);
            }
        }

        public override void EndTurn(bool forced)
        {
            base.EndTurn(forced);
            // After a normal turn end, the actions of the current step run again unless the game
            // has ended.
            if (State.GameEnded)
                return;
            StartNextMove();
        }

        public void AcquireTutorialCard(IGameCard gameCard)
        {
            // Unlike AcquireCard, no cost check, conjuring-power charge, empty-deck check or timer
            // change is made.
            Dealer.AsBatch().Acquire(gameCard).ReleaseBatch();
        }
    }
}
