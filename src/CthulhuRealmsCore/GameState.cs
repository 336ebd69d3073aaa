/*
 * Serializable state of one game: the players, shared card piles, registries of every card and
 * ability by id, achievement counters, the random source and the end-of-game result. Ids for
 * cards, abilities and players come from separate counters that start at 0 and rise by one per
 * call. Every card the box creates passes through OnCardCreated, which numbers and registers the
 * card, its abilities and any choice sub-abilities.
 */
using System;
using System.Collections.Generic;
using com.belvaro;

namespace CthulhuRealmsCore
{
    [Serializable]
    public class GameState : IGameState
    {
        /// <summary>
        /// A seed of -1 seeds from the clock; zeroDeck leaves the general deck unfilled.
        /// </summary>
        public GameState(int seed = -1, bool zeroDeck = false)
        {
            Abilities = new Dictionary<int, Ability>();
            Cards = new Dictionary<int, IGameCard>();
            // The cast keeps only the low 32 bits of the 64-bit tick count in an unchecked
            // context.
            Random = new QualeniaRandom(seed == -1 ? (int)DateTime.Now.Ticks : seed);
            Players = new List<IGamePlayer>();

            Abjured = new CardList(CardLocation.Abjured);
            AbjuredAway = new CardList(CardLocation.AbjuredAway);
            Played = new CardList(CardLocation.Played);
            Available = new CardList(CardLocation.Available, null, true);
            Initiates = new CardList(CardLocation.Initiates);
            GeneralDeck = new CardList(CardLocation.GeneralDeck);

            // Named floats shared by AchievementAction and AchievementEval, read and written by
            // name.
            AchievementCounters = new Dictionary<string, float>();


            // The box is built after every pile exists and is given GeneralDeck and this callback;
            // FillDeck then creates cards through it.
            Box = new Box(OnCardCreated, GeneralDeck);
            if (zeroDeck) return;
            Box.FillDeck();
        }

        public Dictionary<string, float> AchievementCounters { get; set; }

        public event Action<PlayerVarChangedEvent> PlayerVarChanged;

        public void OnPlayerVarChanged(PlayerVarChangedEvent eventData)
        {
            if (PlayerVarChanged == null) return;
            PlayerVarChanged(eventData);
        }

        public void AddPlayer(IGamePlayer player)
        {
            // Players get ids in the order they are added: 0, then 1.
            player.PlayerId = NextPlayerId();
            Players.Add(player);
        }

        public void OnCardCreated(IGameCard card)
        {
            card.CardId = NextCardId();
            Cards[card.CardId] = card;

            // Sub-abilities of a ChoiceAbility get their own ids, so each choice can be found in
            // Abilities.
            foreach (Ability ability in card.Abilities)
            {
                ability.AbilityId = NextAbilityId();
                Abilities[ability.AbilityId] = ability;

                ChoiceAbility choiceAbility = ability as ChoiceAbility;
                if (choiceAbility == null) continue;
                foreach (Ability choiceAb in choiceAbility.Choices)
                {
                    choiceAb.AbilityId = NextAbilityId();
                    Abilities[choiceAb.AbilityId] = choiceAb;
                }
            }

        }

        private int lastCardId;
        private int lastAbilityId;
        private int lastPlayerId;


        private int NextCardId()
        {
            // Post-increment, so the first id is 0.
            return lastCardId++;
        }
        private int NextAbilityId()
        {
            return lastAbilityId++;
        }
        private int NextPlayerId()
        {
            return lastPlayerId++;
        }

        public QualeniaRandom Random { get; set; }
        public int Turn
        {
            get
            {
                // Sum of both players' turn numbers; for example, 3 and 2 give 5. Both
                // CurrentPlayer and NextPlayer must be set.
                return CurrentPlayer.TurnNumber + NextPlayer.TurnNumber;
            }
        }
        public List<IGamePlayer> Players{ get; set; }
        public IGamePlayer CurrentPlayer{ get; set; }
        public IGamePlayer NextPlayer{ get; set; }
        public IGamePlayer RemotePlayer{ get; set; }
        public IGamePlayer LocalPlayer { get; set; }
        public IBox Box{ get; set; }
        public CardList Abjured{ get; set; }
        public CardList AbjuredAway{ get; set; }
        public CardList Played{ get; set; }
        public CardList Available{ get; set; }
        public CardList Initiates { get; set; }
        public List<IGameCard> GeneralDeck{ get; set; }

        public Dictionary<int, Ability> Abilities{ get; set; }
        public Dictionary<int, IGameCard> Cards{ get; set; }


        public bool GameEnded{ get; set; }
        public IGamePlayer GameWinner{ get; set; }
        public void EndGame(IGamePlayer winner)
        {
            GameEnded = true;
            GameWinner = winner;
        }


        public bool Resumed { get; set; }
    }
}
