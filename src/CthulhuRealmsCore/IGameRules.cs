/*
 * Holds the rules of a match: it initializes the state, deals the first hand, starts and ends
 * turns, and carries the dealer, view, state and state repository it works with. The player
 * actions from the controller appear here again, beside lower-level effects such as dealing
 * damage, gaining sanity, drawing, abjuring, acquiring abjured cards and destroying locations.
 * Legality checks are also answered here: whether a card can be acquired, whether an ability's
 * prerequisites are met, which cards can be targeted, and which attacks are valid.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{

    public interface IGameRules
    {
        void Initialize();
        IList<GamePlayerInfo> Players { get; set; }
        void StartGame();
        void DiscardCards(IList<IGameCard> cards);
        void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities);

        IEnumerable<IGameCard> GetTargetableCards(SelectCardAbility ability);
        IEnumerable<IGameCard> GetValidAttacks(out bool canAttackPlayer);
        IEnumerable<IGameCard> GetValidAttacks(int attack, out bool canAttackPlayer);

        void InitState();
        IGameState State { get; set; }
        IDealer Dealer { get; set; }
        IGameView View { get; set; }
        void EndTurn();
        void StartTurn();
        void EndTurn(bool forced);
        void DealFirstHand();
        void TriggerInput();

        bool CanAcquireCard(IGameCard card);
        void AcquireCard(IGameCard gameCard);
        void PlayCard(IGameCard gameCard);
        void PlayAll(List<IGameCard> cards);
        /// <summary>
        /// Takes the state as a parameter instead of reading the State property.
        /// </summary>
        bool PrerequisitesMet(Ability ability, IGameState state, IGameCard card);
        void DrawHand(IGamePlayer player, IDealer dealer);
        void AttackCard(IGameCard card);
        void AbjureCard(IList<IGameCard> cards);
        void AcquireAbjured(IList<IGameCard> cards);
        void DestroyLocation(IList<IGameCard> cards);
        void DealDamage(IGamePlayer player, int damage);
        void DrawCard(int count);
        void GainSanity(int amount, IGameCard card);
        void Concede(int winnerId);

        IGameStateRepository GameStateRepository { get; set; }
    }
}
