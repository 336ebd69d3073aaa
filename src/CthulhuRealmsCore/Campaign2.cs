/*
 * Per-mission rule sets for the second campaign, changing acquisition costs and limits, card play,
 * dealing, prerequisites and the opponent's turn start. The hard variants of missions 1, 3 and 6
 * inherit their easy classes. The AcquireCard overrides share one sequence: check eligibility,
 * stop if DeckEmpty, acquire in a batch, track, subtract conjuring power, then TriggerInput. They
 * differ in discounts and in whether tracking comes before or after the acquire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class C2M1EasyRules : CampaignGameRulesBase
    {
        public C2M1EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// Only cards in Available or Initiates qualify. For the local player, a purple card costs
        /// one less, so a cost-4 purple card is affordable with power 3. An Initiate can be taken
        /// only if it is the last one in State.Initiates, and always at full cost.
        /// </summary>
        public override bool CanAcquireCard(IGameCard card)
        {
            if (card.Location != CardLocation.Available && card.Location != CardLocation.Initiates)
                return false;

            if (card.Card.CardName != CardName.Initiate)
            {
                if (card.Card.Color == CardColor.Purple && State.CurrentPlayer.IsLocalPlayer)
                    return card.Card.ConjuringCost - 1 <= State.CurrentPlayer.ConjuringPower;
                else
                    return card.Card.ConjuringCost <= State.CurrentPlayer.ConjuringPower;
            }
            else
            {
                if (State.Initiates.Last() == card && card.Card.ConjuringCost <= State.CurrentPlayer.ConjuringPower)
                    return true;
                else
                    return false;
            }
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            if (!CanAcquireCard(gameCard))
                return;

            if (DeckEmpty())
                return;
            tracker.Track("AcquireCard", gameCard);
            Dealer
                .AsBatch()
                .Acquire(gameCard)
                .ReleaseBatch();
            // The deduction mirrors the discount in CanAcquireCard, so that cost-4 purple card
            // passes -3.
            if (gameCard.Card.Color == CardColor.Purple && State.CurrentPlayer.IsLocalPlayer)
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -(gameCard.Card.ConjuringCost - 1), gameCard);
            }
            else
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -gameCard.Card.ConjuringCost, gameCard);
            }
            TriggerInput();
        }
    }

    public class C2M2EasyRules : CampaignGameRulesBase
    {
        public C2M2EasyRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M3EasyRules : CampaignGameRulesBase
    {
        public C2M3EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// Before base play, each GainConjuringPowerAbility is set to 2 on Followers and 3 on
        /// Initiates. The values are written onto the cards' ability objects, so they stay set
        /// after this call.
        /// </summary>
        public override void PlayAll(List<IGameCard> cards)
        {
            foreach (var card in cards)
            {
                if (card.Card.CardName == CardName.Follower)
                {
                    foreach (GainConjuringPowerAbility ability in card.AllAbilities.OfType<GainConjuringPowerAbility>())
                        ability.Power = 2;
                }

                if (card.Card.CardName == CardName.Initiate)
                {
                    foreach (GainConjuringPowerAbility ability in card.AllAbilities.OfType<GainConjuringPowerAbility>())
                        ability.Power = 3;
                }
            }

            base.PlayAll(cards);
        }
    }

    public class C2M4EasyRules : CampaignGameRulesBase
    {
        public C2M4EasyRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M5EasyRules : CampaignGameRulesBase
    {
        public C2M5EasyRules(MissionData data) : base(data)
        {
        }

        public override void DealAvailable()
        {
            // Three cards are dealt to Available.
            Dealer.AsDealer().To(State.Available).Cards(3).Deal(false);
        }
    }

    public class C2M6EasyRules : CampaignGameRulesBase
    {
        public C2M6EasyRules(MissionData data) : base(data)
        {
        }

        public override bool PrerequisitesMet(Ability ability, IGameState state, IGameCard card)
        {
            // Every ability's prerequisites count as met, for both players.
            return true;
        }
    }

    public class C2M7EasyRules : CampaignGameRulesBase
    {

        public C2M7EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// The local player cannot acquire purple cards at all. Other non-Initiate cards cost the
        /// local player two less, so cost 5 is affordable with power 3. The opponent pays full
        /// cost, and Initiates follow the last-in-list, full-cost rule.
        /// </summary>
        public override bool CanAcquireCard(IGameCard card)
        {
            if (card.Location != CardLocation.Available && card.Location != CardLocation.Initiates)
                return false;

            if (card.Card.Color == CardColor.Purple && State.CurrentPlayer.IsLocalPlayer)
                return false;

            if (card.Card.CardName != CardName.Initiate)
            {
                if (card.Card.Color != CardColor.Purple && State.CurrentPlayer.IsLocalPlayer)
                    return card.Card.ConjuringCost - 2 <= State.CurrentPlayer.ConjuringPower;
                else
                    return card.Card.ConjuringCost <= State.CurrentPlayer.ConjuringPower;
            }
            else
            {
                if (State.Initiates.Last() == card && card.Card.ConjuringCost <= State.CurrentPlayer.ConjuringPower)
                    return true;
                else
                    return false;
            }
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            if (!CanAcquireCard(gameCard))
                return;

            if (DeckEmpty())
                return;
            tracker.Track("AcquireCard", gameCard);
            Dealer
                .AsBatch()
                .Acquire(gameCard)
                .ReleaseBatch();
            // The Initiate exclusion keeps the deduction aligned with CanAcquireCard, where
            // Initiates are never discounted. A cost-5 card passes -3, and a cost-1 card passes
            // +1.
            if (gameCard.Card.Color != CardColor.Purple && State.CurrentPlayer.IsLocalPlayer && gameCard.Card.CardName != CardName.Initiate)
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -(gameCard.Card.ConjuringCost - 2), gameCard);
            }
            else
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -gameCard.Card.ConjuringCost, gameCard);
            }
            TriggerInput();
        }
    }

    public class C2M8EasyRules : CampaignGameRulesBase
    {
        public C2M8EasyRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// The local player gets the plain base turn start. On the other player's turn, the
        /// cheapest Available card costing under 7 is chosen; on a tie, the earlier card in
        /// Available wins. That player is given exactly its cost in conjuring power and then
        /// acquires it, before base StartTurn runs.
        /// </summary>
        public override void StartTurn()
        {
            if (State.CurrentPlayer.IsLocalPlayer)
            {
                base.StartTurn();
                return;
            }

            var card = State.Available.Where(c => c.Card.ConjuringCost < 7).OrderBy(c => c.Card.ConjuringCost).FirstOrDefault();
            if (card != null)
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, card.Card.ConjuringCost, card);
                AcquireCard(card);
            }

            base.StartTurn();
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            // The condition passes whenever the current player is not local, so the opponent
            // bypasses CanAcquireCard. The local player still needs it to succeed.
            if (!(CanAcquireCard(gameCard) || !State.CurrentPlayer.IsLocalPlayer))
                return;

            if (DeckEmpty())
                return;
            Dealer
                .AsBatch()
                .Acquire(gameCard)
                .ReleaseBatch();
            tracker.Track("AcquireCard", gameCard);
            // Paired with StartTurn: for a cost-4 card, StartTurn passes +4 and this passes -4.
            State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -gameCard.Card.ConjuringCost, gameCard);

            TriggerInput();
        }
    }

    public class C2M1HardRules : C2M1EasyRules
    {
        public C2M1HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M2HardRules : CampaignGameRulesBase
    {
        public C2M2HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M3HardRules : C2M3EasyRules
    {
        public C2M3HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M4HardRules : CampaignGameRulesBase
    {
        public C2M4HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M5HardRules : CampaignGameRulesBase
    {
        public C2M5HardRules(MissionData data) : base(data)
        {
        }

        public override bool CanAcquireCard(IGameCard card)
        {
            // Only a player without an AI is limited. For that player, the first and fifth
            // Available slots (indexes 0 and 4) cannot be acquired.
            if (State.CurrentPlayer.AI != null)
                return base.CanAcquireCard(card);

            int index = State.Available.IndexOf(card);
            // A card not in Available gets index -1, so only the base check decides it.
            return base.CanAcquireCard(card) && index != 0 && index != 4;
        }
    }

    public class C2M6HardRules : C2M6EasyRules
    {
        public C2M6HardRules(MissionData data) : base(data)
        {
        }
    }

    public class C2M7HardRules : CampaignGameRulesBase
    {
        public C2M7HardRules(MissionData data) : base(data)
        {
        }

        public override bool CanAcquireCard(IGameCard card)
        {
            // Purple cards are barred for the local player; everything else uses the base rules.
            if (card.Card.Color == CardColor.Purple && State.CurrentPlayer.IsLocalPlayer)
                return false;

            return base.CanAcquireCard(card);
        }
    }

    public class C2M8HardRules : CampaignGameRulesBase
    {
        public C2M8HardRules(MissionData data) : base(data)
        {
        }

        /// <summary>
        /// Same opponent auto-acquire as C2M8EasyRules. In addition, the acquired card is played
        /// immediately in its own batch.
        /// </summary>
        public override void StartTurn()
        {
            if (State.CurrentPlayer.IsLocalPlayer)
            {
                base.StartTurn();
                return;
            }

            var card = State.Available.Where(c => c.Card.ConjuringCost < 7).OrderBy(c => c.Card.ConjuringCost).FirstOrDefault();
            if (card != null)
            {
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, card.Card.ConjuringCost, card);
                AcquireCard(card);

                Dealer
                    .AsBatch()
                    .Play(new List<IGameCard> { card })
                    .ReleaseBatch();
            }

            base.StartTurn();
        }

        public override void AcquireCard(IGameCard gameCard)
        {
            // As in C2M8EasyRules, a non-local player skips the CanAcquireCard check. Tracking
            // happens after the acquire.
            if (!(CanAcquireCard(gameCard) || !State.CurrentPlayer.IsLocalPlayer))
                return;

            if (DeckEmpty())
                return;
            Dealer
                .AsBatch()
                .Acquire(gameCard)
                .ReleaseBatch();
            tracker.Track("AcquireCard", gameCard);
            State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -gameCard.Card.ConjuringCost, gameCard);

            TriggerInput();
        }
    }
}
