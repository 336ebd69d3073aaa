/*
 * Snapshots one game player into plain data and rebuilds a live GamePlayer from it. The
 * IGamePlayer constructor copies the scalar stats. It also turns each of the four card piles into
 * CardData records holding card name, location, owner id and each ability's hash and activation
 * flag. GetPlayer reverses this against a given GameState: it recreates every card from the card
 * repository, reapplies the saved activation flags by hash and registers each card with the state
 * before adding it to its pile.
 */
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealms
{
    public class PlayerData
    {
        /// <summary>
        /// GetCards looks card definitions up here by their saved name.
        /// </summary>
        private readonly CthulhuRealmsCore.ICardRepository repo = new CardRepository();

        /// <summary>
        /// Leaves all four card lists null until they are assigned.
        /// </summary>
        public PlayerData()
        {
        }

        public PlayerData(CthulhuRealmsCore.IGamePlayer p)
        {
            Deck = new List<CthulhuRealmsCore.CardData>();
            Hand = new List<CthulhuRealmsCore.CardData>();
            Locations = new List<CthulhuRealmsCore.CardData>();
            Discard = new List<CthulhuRealmsCore.CardData>();
            Abjured = p.Abjured;
            Attack = p.Attack;
            Avatar = p.Avatar;
            ConjuringPower = p.ConjuringPower;
            DiscardCounter = p.DiscardCounter;
            PlayerId = p.PlayerId;
            Discarded = p.Discarded;
            Name = p.Name;
            Sanity = p.Sanity;
            TurnNumber = p.TurnNumber;
            // AiClass is kept only for a ScriptableAI. Any other AI, or none, leaves it null, so
            // GetPlayer restores such a player with no AI.
            if (p.AI is CthulhuRealmsCore.ScriptableAI)
            {
                AiClass = ((CthulhuRealmsCore.ScriptableAI)p.AI).AiLevel;
            }
            SetCards(p.Deck, Deck);
            SetCards(p.Hand, Hand);
            SetCards(p.Locations, Locations);
            SetCards(p.Discard, Discard);
        }

        public string Avatar { get; set; }
        public int TurnNumber { get; set; }
        public string Name { get; set; }
        public int Sanity { get; set; }
        public int ConjuringPower { get; set; }
        public int Attack { get; set; }
        public string AiClass { get; set; }
        public List<CthulhuRealmsCore.CardData> Deck { get; set; }
        public List<CthulhuRealmsCore.CardData> Hand { get; set; }
        public List<CthulhuRealmsCore.CardData> Locations { get; set; }
        public List<CthulhuRealmsCore.CardData> Discard { get; set; }
        public int PlayerId { get; set; }
        public bool Abjured { get; set; }
        public bool Discarded { get; set; }
        public int DiscardCounter { get; set; }

        public CthulhuRealmsCore.GamePlayer GetPlayer(CthulhuRealmsCore.GameState state)
        {
            // Name and Sanity go through the constructor, which also creates the empty piles
            // filled below. The new player is not added to state.Players here.
            var player = new CthulhuRealmsCore.GamePlayer(Name, Sanity, state)
            {
               Abjured = Abjured,
               Attack = Attack,
               Avatar = Avatar,
               ConjuringPower = ConjuringPower,
               DiscardCounter = DiscardCounter,
               PlayerId = PlayerId,
               Discarded = Discarded,
               TurnNumber = TurnNumber,
               AI = string.IsNullOrEmpty(AiClass) ? null : new CthulhuRealmsCore.ScriptableAI(AiClass)
            };
            GetCards(player.Deck, Deck, state, player);
            GetCards(player.Hand, Hand, state, player);
            GetCards(player.Locations, Locations, state, player);
            GetCards(player.Discard, Discard, state, player);
            return player;
        }

        /// <summary>
        /// Each card is rebuilt from its definition and owned by the player passed in; the saved
        /// CardData.PlayerId is not read here.
        /// </summary>
        private void GetCards(CthulhuRealmsCore.CardList target, List<CthulhuRealmsCore.CardData> source, CthulhuRealmsCore.IGameState state, CthulhuRealmsCore.IGamePlayer player)
        {
            foreach(var data in source)
            {
                var card = new CthulhuRealmsCore.GameCard(repo.GetCard(data.Name))
                {
                    Location = data.Location,
                    Player = player
                };
                foreach(var ability in data.Abilities)
                {
                    // Every saved hash must match an ability of the rebuilt card, or First throws;
                    // abilities with no saved hash stay as constructed.
                    card.AllAbilities.First(a => a.GetHash() == ability.Hash).Activated = ability.Activated;
                }
                state.OnCardCreated(card);
                target.Add(card);
            }
        }

        /// <summary>
        /// Appends one CardData per card in pile order, so GetCards restores the same order; a card
        /// with no owner is saved with PlayerId -1.
        /// </summary>
        private void SetCards(CthulhuRealmsCore.CardList source, List<CthulhuRealmsCore.CardData> target)
        {
            foreach(var card in source)
            {
                var abilities = new List<CthulhuRealmsCore.AbilityData>();
                foreach(var ability in card.AllAbilities)
                {
                    abilities.Add(new CthulhuRealmsCore.AbilityData
                    {
                        Activated = ability.Activated,
                        Hash = ability.GetHash()
                    });
                }
                target.Add(new CthulhuRealmsCore.CardData
                {
                    CardId = card.CardId,
                    Name = card.Card.CardName,
                    PlayerId = card.Player != null ? card.Player.PlayerId : -1,
                    Location = card.Location,
                    Abilities = abilities
                });
            }
        }
    }
}
