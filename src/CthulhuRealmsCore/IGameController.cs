/*
 * Drives a match for the players: starting it, playing, acquiring, attacking, activating
 * abilities, discarding, ending or forcing the end of a turn, conceding, and saving or loading. It
 * holds the state, view and rules it works with. It also answers queries for legal targets, valid
 * attacks and acquirable cards. The Debug_ methods place a named card directly into a player's
 * hand or locations.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public interface IGameController
    {
        void StartGame();
        void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities);
        void ExecuteMove(GameMove move);
        string GetGameLog();
        void DiscardCards(IList<IGameCard> cards);
        bool CanAcquireCard(IGameCard gameCard);
        void PlayCard(IGameCard gameCard);
        void PlayAll(List<IGameCard> gameCards);
        void AcquireCard(IGameCard gameCard);
        void EndTurn();
        void Concede(int winnerId);
        void ForceEndTurn();

        IEnumerable<IGameCard> GetTargetableCards(SelectCardAbility ability);
        IEnumerable<IGameCard> GetValidAttacks(out bool canAttackPlayer);
        IEnumerable<IGameCard> GetValidAttacks(int attack, out bool canAttackPlayer);
        void AttackCard(IGameCard card);

        IGameState State { get; set; }
        IGameView View { get; set; }
        IGameRules GameRules { get; set; }

        void Debug_CreateCardInHand(IGamePlayer player, CardName cardName);
        void Debug_CreateLocation(IGamePlayer player, CardName cardName);
        void SaveState();
        void LoadState();
        List<Achievement> GetAchievements();
    }
}
