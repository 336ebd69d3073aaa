/*
 * Base rules for campaign missions, driven by a MissionData that supplies the save key, the AI
 * seat, each side's starting deck and the achievements to track. StartGame creates an
 * AchievementsTracker. Many game actions are wrapped so that the matching achievement stage runs
 * first, with the action's card, count or amount as payload, and the base action runs after it. On
 * a local win, EndGame raises GameEnded with the mission and the final state. The tracker is null
 * until StartGame, so no wrapped action may run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

namespace CthulhuRealmsCore
{
    public abstract class CampaignGameRulesBase : AiGameRulesBase
    {
        public MissionData MissionData { get; set; }
        protected AchievementsTracker tracker;

        protected CampaignGameRulesBase()
        {
            
        }
        protected CampaignGameRulesBase(MissionData missionData)
        {
            MissionData = missionData;
        }

        public override void StartGame()
        {
            // Saves are keyed by mission id, not by the AI's name as in the base class.
            SaveGameKey = MissionData.MissionId;
            tracker = new AchievementsTracker(this);
            // Only a fresh game runs the StartGame stage; a resumed game restores the view and
            // abilities and asks for input.
            if (State.Resumed)
            {
                View.reset(State);
                State.Played.Owner = State.CurrentPlayer;
                RecalculateAbilities();
                TriggerInput();
            }
            else
            {
                base.StartGame();
                // Runs after the base start-up has finished.
                tracker.Track("StartGame", null);
            }
            
        }




        public event Action<MissionData, IGameState> GameEnded;

        public override void DealFirstHand()
        {
            base.DealFirstHand();
            // Abilities are recomputed once the opening hands are dealt.
            RecalculateAbilities();
        }

        public override void SetAiPlayer()
        {
            // Seats the AI at the index of the first mission player flagged Ai. If no player is
            // flagged, FindIndex returns -1 and the indexer throws.
            State.Players[MissionData.Players.FindIndex(p => p.Ai)].AI = AiPlayer;
        }
        protected override void EndGame(EndGameReason reason, int winnerId = -1)
        {
            base.EndGame(reason, winnerId);
            tracker.Track("EndGame", null);
            // The EndGame stage runs whatever the result. GameWinner is dereferenced here, so
            // base.EndGame must leave it set.
            if (State.GameWinner.PlayerId != State.LocalPlayer.PlayerId)
                return;
            OnGameEnded();
        }

        private void OnGameEnded()
        {
            if (GameEnded == null) return;
            GameEnded(MissionData, State);
        }
        public override void AcquireAbjured(IList<IGameCard> cards)
        {
            // Only the first card is the payload, or null for an empty list.
            tracker.Track("AcquireAbjured", cards.FirstOrDefault());
            base.AcquireAbjured(cards);
        }
        public override void Attack(IGameCard card = null)
        {
            if (card != null)
                tracker.Track("Attack", card);
            base.Attack(card);
        }

        public override void AbjureCard(IList<IGameCard> cards)
        {
            tracker.Track("AbjureCard", cards.FirstOrDefault());
            base.AbjureCard(cards);
        }
        public override void DestroyLocation(IList<IGameCard> cards)
        {
            // The whole list is passed, which the cardsSet property expects.
            tracker.Track("DestroyLocation", cards);
            base.DestroyLocation(cards);
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            tracker.Track("AcquireCard", gameCard);
            base.AcquireCard(gameCard);
        }

        public override void DealDamage(IGamePlayer player, int damage)
        {
            // The damage amount is the payload, readable through the value property.
            tracker.Track("DealDamage", damage);
            base.DealDamage(player, damage);
        }

        public override void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities)
        {
            // Only the first ability key is passed, in dictionary order.
            tracker.Track("ActivateAbility", abilities.Keys.FirstOrDefault());
            base.ActivateAbility(abilities);
        }

        public override void GainSanity(int amount, IGameCard card)
        {
            tracker.Track("GainSanity", amount);
            base.GainSanity(amount, card);
        }

        public override void StartTurn()
        {
            tracker.Track("StartTurn", null);
            base.StartTurn();
        }

        public override void DrawCard(int count)
        {
            tracker.Track("DrawCard", count);
            base.DrawCard(count);
        }

        public override void EndTurn(bool forced)
        {
            tracker.Track("EndTurn", null);
            base.EndTurn(forced);
        }

        public override void PlayAll(List<IGameCard> cards)
        {
            // The PlayCard stage runs once per card, and all of these runs happen before the base
            // plays any card.
            foreach (var card in cards)
            {
                tracker.Track("PlayCard", card);
            }
            base.PlayAll(cards);
        }

        public override void PlayCard(IGameCard gameCard)
        {
            // A single-card play goes through PlayAll so it is tracked the same way.
            PlayAll(new List<IGameCard>() {gameCard});
        }
        public override void DiscardCards(IList<IGameCard> cards)
        {
            // The payload is the number of cards, not the cards themselves.
            tracker.Track("DiscardCards", cards.Count);
            base.DiscardCards(cards);
        }

        public override void DealSpecial(IGamePlayer player)
        {
            // A human player takes the first non-AI mission player's list, and an AI player takes
            // the first AI one.
            MissionPlayer missionPlayer = player.AI == null ? MissionData.Players.First(p => !p.Ai) : MissionData.Players.First(p => p.Ai);
            var deck = missionPlayer.Deck;
            foreach (MissionCard missionCart in deck)
            {
                // Count holds the number of copies to change. A positive Count adds that many
                // copies, and a negative Count removes that many; for example, -2 removes two
                // matching cards. FindAndRemove throws if no match is left.
                for (var i = 0; i < Math.Abs(missionCart.Count); i++)
                {
                    if (missionCart.Count > 0)
                    {
                        if (missionCart.Extra)
                        {
                            // Extra copies are taken fresh from the box rather than dealt from the
                            // dealer.
                            player.Deck.AddCard(State.Box.GetCard(CardNameHelper.GetName(missionCart.Name), true));
                        }
                        else
                            Dealer.AsDealer().To(player.Deck).Named(CardNameHelper.GetName(missionCart.Name)).Deal();
                    }
                       
                    else
                    {
                        player.Deck.FindAndRemove(c => c.Card.CardName == CardNameHelper.GetName(missionCart.Name));
                    }
                       
                }
            }
            // Mission cards already in play are dealt straight to the player's locations.
            foreach (MissionCard missionCart in missionPlayer.CardsInPlay)
            {
                Dealer.AsDealer().To(player.Locations).Named(CardNameHelper.GetName(missionCart.Name)).Deal();
            }
            // Shuffled after all additions and removals, so deck order does not follow the mission
            // list.
            Dealer.Shuffle(player.Deck);


        }

        protected override void DealerShuffled(MoveCardInfo[] obj)
        {
            tracker.Track("Shuffled", null);
            base.DealerShuffled(obj);
        }
    }
}
