/*
 * Full snapshot of a match: the players and which ones are current, next, local and remote; shared
 * card piles such as the available row, initiates, played cards, both abjured piles and the
 * general deck; a random source; lookups from id to ability and to card; and achievement counters.
 * It raises PlayerVarChanged through OnPlayerVarChanged, records new cards through OnCardCreated,
 * and marks the end of the game and its winner through EndGame.
 */
using com.belvaro;
using System;
using System.Collections.Generic;

namespace CthulhuRealmsCore
{

    public interface IGameState
    {
        int Turn { get; }

        List<IGamePlayer> Players { get; set; }
        IGamePlayer CurrentPlayer { get; set; }
        IGamePlayer NextPlayer { get; set; }
        IGamePlayer RemotePlayer { get; set; }
        IGamePlayer LocalPlayer { get; set; }
        IBox Box { get; set; }

        CardList Abjured { get; set; }
        CardList AbjuredAway { get; set; }
        CardList Played { get; set; }
        CardList Available { get; set; }
        CardList Initiates { get; set; }
        List<IGameCard> GeneralDeck { get; set; }
        QualeniaRandom Random { get; set; }
        Dictionary<int, Ability> Abilities { get; set; }
        Dictionary<int, IGameCard> Cards { get; set; }
        Dictionary<string, float> AchievementCounters { get; set; }
        event Action<PlayerVarChangedEvent> PlayerVarChanged;
        void OnPlayerVarChanged(PlayerVarChangedEvent eventData);
        void OnCardCreated(IGameCard card);
        void AddPlayer(IGamePlayer player);
        bool GameEnded { get; }
        IGamePlayer GameWinner { get; }
        void EndGame(IGamePlayer winner);
        bool Resumed { get; set; }
    }
}
