/*
 * Captures a whole IGameState as plain lists and ids for JSON, and rebuilds a fresh GameState from
 * them. The constructor saves the general deck and the five shared card lists. It also saves each
 * player through PlayerData, the achievement counters, the random seed and the ids of the four
 * role players. Reading State rebuilds in a fixed order: players first, so card owners can be
 * resolved by PlayerId, then cards, then the random generator, counters and role slots.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class StateData
    {
        [JsonIgnore]
        private readonly ICardRepository repo = new CardRepository();

        /// <summary>
        /// Leaves all lists null until they are assigned.
        /// </summary>
        public StateData()
        {
        }

        public StateData(IGameState state)
        {
            GeneralDeck = new List<CardData>();
            Abjured = new List<CardData>();
            AbjuredAway = new List<CardData>();
            Played = new List<CardData>();
            Available = new List<CardData>();
            Initiates = new List<CardData>();
            Players = new List<CthulhuRealms.PlayerData>();
            // The counter dictionary is flattened to key/value pairs; GetState turns them back
            // with ToDictionary.
            AchievementCounters = state.AchievementCounters.ToList();
            Seed = state.Random.Seed;
            // General deck cards are saved without ability states, and GetState restores them
            // without any.
            foreach (var card in state.GeneralDeck)
            {
                GeneralDeck.Add(new CardData
                {
                    CardId = card.CardId,
                    Name = card.Card.CardName,
                    PlayerId = card.Player != null ? card.Player.PlayerId : -1,
                    Location = card.Location
                });
            }

            SetCards(state.Abjured, Abjured);
            SetCards(state.AbjuredAway, AbjuredAway);
            SetCards(state.Played, Played);
            SetCards(state.Available, Available);
            SetCards(state.Initiates, Initiates);

            foreach (var player in state.Players)
            {
                Players.Add(new CthulhuRealms.PlayerData(player));
            }
            // All four role players must be set when saving, since their PlayerId is read
            // directly.
            CurrentPlayer = state.CurrentPlayer.PlayerId;
            NextPlayer = state.NextPlayer.PlayerId;
            RemotePlayer = state.RemotePlayer.PlayerId;
            LocalPlayer = state.LocalPlayer.PlayerId;
        }

        public List<CardData> GeneralDeck { get; set; }
        public List<CardData> Abjured { get; set; }
        public List<CardData> AbjuredAway { get; set; }
        public List<CardData> Played { get; set; }
        public List<CardData> Available { get; set; }
        public List<CardData> Initiates { get; set; }
        public List<KeyValuePair<string, float>> AchievementCounters { get; set; }
        public int Seed { get; set; }
        public int CurrentPlayer { get; set; }
        public int NextPlayer { get; set; }
        public int RemotePlayer { get; set; }
        public int LocalPlayer { get; set; }
        public List<CthulhuRealms.PlayerData> Players { get; set; }

        /// <summary>
        /// Each read builds a new GameState with new card objects, so read it once and keep the
        /// result; JsonIgnore keeps it out of the JSON.
        /// </summary>
        [JsonIgnore]
        public IGameState State => GetState();

        private IGameState GetState()
        {
            var state = new GameState(Seed, true);
            // Players go in first because the card loops below look owners up in state.Players.
            foreach (var p in Players)
            {
                state.Players.Add(p.GetPlayer(state));
            }
            foreach (var c in GeneralDeck)
            {
                var card = new GameCard(repo.GetCard(c.Name))
                {
                    Location = c.Location,
                    Player = c.PlayerId != -1 ? state.Players.FirstOrDefault(p => p.PlayerId == c.PlayerId) : null,
                };
                state.OnCardCreated(card);
                state.GeneralDeck.Add(card);
            }
            GetCards(state.Abjured, Abjured, state);
            GetCards(state.AbjuredAway, AbjuredAway, state);
            GetCards(state.Played, Played, state);
            GetCards(state.Available, Available, state);
            GetCards(state.Initiates, Initiates, state);
            // The generator is recreated from the saved seed after all cards exist.
            state.Random = new com.belvaro.QualeniaRandom(Seed);
            // ToDictionary throws if the saved pairs repeat a key.
            state.AchievementCounters = AchievementCounters.ToDictionary(k => k.Key, k => k.Value);
            // -1 maps to no player; any other id must belong to a rebuilt player, or First throws.
            state.CurrentPlayer = CurrentPlayer != -1 ? state.Players.First(p => p.PlayerId == CurrentPlayer) : null;
            state.NextPlayer = NextPlayer != -1 ? state.Players.First(p => p.PlayerId == NextPlayer) : null;
            state.RemotePlayer = RemotePlayer != -1 ? state.Players.First(p => p.PlayerId == RemotePlayer) : null;
            state.LocalPlayer = LocalPlayer != -1 ? state.Players.First(p => p.PlayerId == LocalPlayer) : null;
            return state;
        }

        /// <summary>
        /// Rebuilds one shared card list and resolves owners through state.Players, so players must
        /// already be added. Saved ability flags are matched to the new card's abilities by hash.
        /// </summary>
        private void GetCards(CardList target, List<CardData> source, IGameState state)
        {
            foreach (var data in source)
            {
                var card = new GameCard(repo.GetCard(data.Name));
                card.Location = data.Location;
                card.Player = data.PlayerId != -1 ? state.Players.First(p => p.PlayerId == data.PlayerId) : null;
                foreach (var ability in data.Abilities)
                {
                    card.AllAbilities.FirstOrDefault(a => a.GetHash() == ability.Hash).Activated = ability.Activated;
                }
                state.OnCardCreated(card);
                target.Add(card);
            }
        }

        /// <summary>
        /// One CardData per card in list order, holding ability hashes and flags, with -1 for an
        /// unowned card.
        /// </summary>
        private void SetCards(CardList source, List<CardData> target)
        {
            foreach (var card in source)
            {
                var abilities = new List<AbilityData>();
                foreach (var ability in card.AllAbilities)
                {
                    abilities.Add(new AbilityData
                    {
                        Activated = ability.Activated,
                        Hash = ability.GetHash()
                    });
                }
                target.Add(new CardData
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
