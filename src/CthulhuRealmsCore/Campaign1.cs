/*
 * Per-mission rule sets for the first campaign, each a subclass of CampaignGameRulesBase that
 * overrides only the hooks whose behavior differs and otherwise defers to the base rules. The hard
 * variants of missions 4 and 5 inherit the easy class unchanged. Missions 7 and 8 repeat the easy
 * logic in separate hard classes, and the other classes add no overrides. Overrides that move
 * cards finish with RecalculateAbilities, and some also call TriggerInput, so ability state and
 * input are refreshed after the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class C1M4EasyRules : CampaignGameRulesBase
    {
        public C1M4EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// With no card, the whole attack pool goes to the opponent as damage, and minus the full
        /// pool is passed to SetPlayerVar (attack 6 deals 6 and passes -6). With a Location,
        /// nothing happens unless its SanityLevel is at most the current attack. If it is, minus
        /// that level is passed and the card goes through this class's DestroyLocation.
        /// </summary>
        public override void Attack(IGameCard card = null)
        {
            if (card == null)
            {
                DealDamage(State.NextPlayer, State.CurrentPlayer.Attack);
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, -State.CurrentPlayer.Attack, null);

                // The sanity check runs after the damage is dealt, so the game ends when the
                // opponent reaches zero or below.
                if (State.NextPlayer.Sanity <= 0)
                    EndGame(EndGameReason.ZeroSanity, -1);
            }
            else if (card.Card is Location && (card.Card as Location).SanityLevel <= State.CurrentPlayer.Attack)
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, -(card.Card as Location).SanityLevel, card);
                DestroyLocation(new List<IGameCard> { card });
            }
        }

        /// <summary>
        /// Each card is handled on its own. A MiskatonicHospital whose owner has an AI is moved
        /// back into a deck and tracked as destroyed instead of being destroyed. Every other card
        /// goes through base destruction one at a time.
        /// </summary>
        public override void DestroyLocation(IList<IGameCard> cards)
        {
            foreach (var card in cards)
            {
                if (card.Card.CardName == CardName.MiskatonicHospital && card.Player.AI != null)
                {
                    // The move always uses State.NextPlayer's Locations and Deck, not
                    // card.Player's, so this path relies on the hospital sitting with the next
                    // player.
                    Dealer
                        .AsBatch()
                        .Move(State.NextPlayer.Locations, State.NextPlayer.Deck, new List<IGameCard> { card })
                        .ReleaseBatch();

                    tracker.Track("DestroyLocation", new List<IGameCard> { card });
                }
                else
                {
                    base.DestroyLocation(new List<IGameCard> { card });
                }
            }
        }

        /// <summary>
        /// On the local player's turn, a DestroyLocationAbility that targets the hospital returns
        /// it to the opponent's deck and marks the ability activated. If the ability abjures, its
        /// source card is abjured from wherever it sits. Only the hospital is handled in this
        /// branch, and any other targeted cards in the list are not processed. Every other ability,
        /// and every ability on the opponent's turn, goes to base.
        /// </summary>
        protected override void ActivateAbility(Ability ability, IList<IGameCard> targetedCards)
        {
            if (State.CurrentPlayer.IsLocalPlayer)
            {
                var hospital = targetedCards.FirstOrDefault(c => c.Card.CardName == CardName.MiskatonicHospital);

                if (ability is DestroyLocationAbility && hospital != null)
                {
                    Dealer
                        .AsBatch()
                        .Move(State.NextPlayer.Locations, State.NextPlayer.Deck, new List<IGameCard> { hospital })
                        .ReleaseBatch();

                    tracker.Track("DestroyLocation", new List<IGameCard> { hospital });

                    ability.Activated = true;

                    if (ability.Abjure)
                    {
                        // The source is abjured from the played pile if it was played, and
                        // otherwise from the current player's Locations.
                        if (ability.Card.Location == CardLocation.Played)
                        {
                            Dealer
                                .AsBatch()
                                .Abjure(ability.Card.Player.State.Played, ability.Card)
                                .ReleaseBatch();
                        }
                        else
                        {
                            Dealer
                                .AsBatch()
                                .Abjure(ability.Card.Player.State.CurrentPlayer.Locations, ability.Card)
                                .ReleaseBatch();
                        }
                        // Abilities are recalculated only after an abjure; a plain hospital return
                        // does not trigger it.
                        RecalculateAbilities();
                    }
                }
                else
                {
                    base.ActivateAbility(ability, targetedCards);
                }
            }
            else
            {
                base.ActivateAbility(ability, targetedCards);
            }
        }
    }

    public class C1M5EasyRules : CampaignGameRulesBase
    {
        public C1M5EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// If the current player has any conjuring power, the Initiate's ConjuringCost is
        /// overwritten to 1 before the base check. The assignment is a side effect of this query
        /// and is not undone afterwards.
        /// </summary>
        public override bool CanAcquireCard(IGameCard card)
        {
            if (card.Card.CardName == CardName.Initiate && State.CurrentPlayer.ConjuringPower > 0)
                card.Card.ConjuringCost = 1;

            return base.CanAcquireCard(card);
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            base.AcquireCard(gameCard);
            // An acquired Location is played at once instead of staying wherever base acquisition
            // put it.
            if (gameCard.Card.Type == CardType.Location)
            {
                Dealer
               .AsBatch()
               .Play(new List<IGameCard> { gameCard })
               .ReleaseBatch();
            }
            RecalculateAbilities();
            TriggerInput();
        }
    }

    public class C1M6EasyRules : CampaignGameRulesBase
    {
        public C1M6EasyRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M7EasyRules : CampaignGameRulesBase
    {
        public C1M7EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// A single card is routed through PlayAll so the draw bonus for Locations applies to it
        /// too.
        /// </summary>
        public override void PlayCard(IGameCard gameCard)
        {
            PlayAll(new List<IGameCard> { gameCard });
        }

        /// <summary>
        /// Replaces base play entirely: the cards are played, then one card is drawn per Location
        /// among them. For example, three cards including two Locations draw two.
        /// </summary>
        public override void PlayAll(List<IGameCard> cards)
        {
            Dealer.Play(cards);

            var playedLocationCount = cards.Count(c => c.Card.Type == CardType.Location);

            if (playedLocationCount != 0)
            {
                Dealer.Draw(playedLocationCount);
            }
            RecalculateAbilities();
            TriggerInput();
        }
    }

    public class C1M8EasyRules : CampaignGameRulesBase
    {
        public C1M8EasyRules(MissionData data) : base(data)
        {
        }

        public override void InitState()
        {
            // Abilities are recalculated right after base setup, so they reflect the initial state
            // before the first turn.
            base.InitState();
            RecalculateAbilities();
        }

        /// <summary>
        /// The local player uses the base rules. For the other player, color prerequisites are
        /// ignored. With several prerequisites including a color one, only the non-color ones must
        /// be met. A lone color prerequisite passes outright, and an ability with no color
        /// prerequisite goes to base.
        /// </summary>
        public override bool PrerequisitesMet(Ability ability, IGameState state, IGameCard card)
        {
            bool localPlayer = state.CurrentPlayer.IsLocalPlayer;

            if (localPlayer)
                return base.PrerequisitesMet(ability, state, card);
            else
            {
                if (ability.Prerequisites.Count > 1)
                {
                    if (ability.Prerequisites.Any(p => p is CardColorPrerequisite))
                    {
                        return ability.Prerequisites.Where(p => !(p is CardColorPrerequisite)).All(p => p.Met(state, card));
                    }
                }

                // Lists with more than one entry that contain a color prerequisite already
                // returned above, so this line only sees them without one. For example, a single
                // CardColorPrerequisite returns true here, and an empty list falls to base.
                return ability.Prerequisites.Any(p => p is CardColorPrerequisite) || base.PrerequisitesMet(ability, state, card);
            }
        }
    }

    public class C1M1HardRules : CampaignGameRulesBase
    {
        public C1M1HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M2HardRules : CampaignGameRulesBase
    {
        public C1M2HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M3HardRules : CampaignGameRulesBase
    {

        public C1M3HardRules(MissionData data) : base(data)
        {
        }

        public override void DealFirstHand()
        {
            // The current player starts with 5 cards and the next player with 7.
            Dealer.Draw(5, State.CurrentPlayer);
            Dealer.Draw(7, State.NextPlayer);
        }

        public override void DrawHand(IGamePlayer player, IDealer dealer)
        {
            // Every later hand is 7 cards for whichever player is drawing.
            dealer.Draw(7, player);
        }
    }

    public class C1M4HardRules : C1M4EasyRules
    {
        public C1M4HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M5HardRules : C1M5EasyRules
    {
        public C1M5HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M6HardRules : CampaignGameRulesBase
    {
        public C1M6HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C1M7HardRules : CampaignGameRulesBase
    {
        public C1M7HardRules(MissionData data) : base(data)
        {
        }

        public override void PlayCard(IGameCard gameCard)
        {
            PlayAll(new List<IGameCard> { gameCard });
        }

        /// <summary>
        /// Same play-then-draw-per-Location rule as C1M7EasyRules, repeated here rather than
        /// inherited.
        /// </summary>
        public override void PlayAll(List<IGameCard> cards)
        {
            Dealer.Play(cards);

            var playedLocationCount = cards.Count(c => c.Card.Type == CardType.Location);

            if (playedLocationCount != 0)
            {
                Dealer.Draw(playedLocationCount);
            }
            RecalculateAbilities();
            TriggerInput();
        }
    }

    public class C1M8HardRules : CampaignGameRulesBase
    {
        public C1M8HardRules(MissionData data) : base(data)
        {
        }

        public override void InitState()
        {
            base.InitState();
            RecalculateAbilities();
        }

        /// <summary>
        /// Same relaxed color-prerequisite rule for the non-local player as C1M8EasyRules.
        /// </summary>
        public override bool PrerequisitesMet(Ability ability, IGameState state, IGameCard card)
        {
            bool localPlayer = state.CurrentPlayer.IsLocalPlayer;

            if (localPlayer)
                return base.PrerequisitesMet(ability, state, card);
            else
            {
                if (ability.Prerequisites.Count > 1)
                {
                    if (ability.Prerequisites.Any(p => p is CardColorPrerequisite))
                    {
                        return ability.Prerequisites.Where(p => !(p is CardColorPrerequisite)).All(p => p.Met(state, card));
                    }
                }

                return ability.Prerequisites.Any(p => p is CardColorPrerequisite) || base.PrerequisitesMet(ability, state, card);
            }
        }
    }
}
