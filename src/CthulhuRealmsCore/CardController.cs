/*
 * Wraps an IGameRules object and forwards almost every game action and query to it, while keeping
 * a short rolling text log of what happened. StartGame asks the rules to start, logs delimited
 * headers and then raises GameStarted. ExecuteMove logs each move first and only then lets the
 * move act on this controller. The Debug methods deal one named card through the rules' dealer.
 * TutorialController adds a tutorial step on top of this.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CthulhuRealmsCore
{
    public class GameController : IGameController
    {
        /// <summary>
        /// Log cap: when an entry would make the count 101, the oldest entry is dropped, so the log
        /// never holds more than 100 lines.
        /// </summary>
        const int MAX_LOG_LINES = 100;
        /// <summary>
        /// Header format, so "Game started" is logged as "===Game started===".
        /// </summary>
        const string DELIMITER_PATTERN = "==={0}===";

        List<string> log = new List<string>();

        public GameController(IGameRules rules)
        {
            // State is read from the rules once, here; later changes to rules.State are only seen
            // if State is assigned again.
            State = rules.State;
            GameRules = rules;
        }

        public IGameState State { get; set; }

        public event Action GameStarted;

        /// <summary>
        /// The view is held by the rules, not by the controller, so getting or setting it here
        /// reads or replaces the rules' view.
        /// </summary>
        public IGameView View
        {
            get
            {
                return GameRules.View;
            }
            set
            {
                GameRules.View = value;
            }
        }

        public IGameRules GameRules { get; set; }

        public void StartGame()
        {
            GameRules.StartGame();
            LogItem("Game started", true);
            // Logged after GameRules.StartGame, so CurrentPlayer is the player the rules chose to
            // go first.
            LogItem($"Start of {State.CurrentPlayer}'s turn", true);
            OnGameStarted();
        }

        private void OnGameStarted()
        {
            // Skips raising the event when no handler is subscribed.
            if(GameStarted != null)
            {
                GameStarted();
            }
        }

        public void ExecuteMove(GameMove move)
        {
            if (move is EndTurnMove)
            {
                // The turn has not changed yet because the move runs after logging, so NextPlayer
                // names the player whose turn is about to start.
                LogItem($"End of {State.CurrentPlayer}'s turn", true);
                LogItem($"Start of {State.NextPlayer}'s turn", true);
            }
            else
            {
                LogItem(move.GetDescription());
            }

            // Runs after the log entry is written, so the entry stays in the log even if Execute
            // throws.
            move.Execute(this);
        }

        public string GetGameLog()
        {
            var sb = new StringBuilder();
            // One line per entry, from oldest to newest.
            foreach(string l in log)
            {
                sb.AppendLine(l);
            }
            return sb.ToString();
        }

        public void DiscardCards(IList<IGameCard> cards)
        {
            GameRules.DiscardCards(cards);
        }

        public virtual bool CanAcquireCard(IGameCard gameCard)
        {
            return GameRules.CanAcquireCard(gameCard);
        }

        public void PlayCard(IGameCard gameCard)
        {
            GameRules.PlayCard(gameCard);
        }

        public void PlayAll(List<IGameCard> gameCards)
        {
            GameRules.PlayAll(gameCards);
        }

        public void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities)
        {
            GameRules.ActivateAbility(abilities);
        }

        public void AcquireCard(IGameCard gameCard)
        {
            GameRules.AcquireCard(gameCard);
        }

        public void EndTurn()
        {
            // The rules receive false here and true from ForceEndTurn; what that flag changes is
            // decided by the rules.
            GameRules.EndTurn(false);
        }

        public void Concede(int winnerId)
        {
            GameRules.Concede(winnerId);
        }

        public void ForceEndTurn()
        {
            GameRules.EndTurn(true);
        }

        public IEnumerable<IGameCard> GetTargetableCards(SelectCardAbility ability)
        {
            return GameRules.GetTargetableCards(ability);
        }

        public IEnumerable<IGameCard> GetValidAttacks(out bool canAttackPlayer)
        {
            return GameRules.GetValidAttacks(out canAttackPlayer);
        }

        public IEnumerable<IGameCard> GetValidAttacks(int attack, out bool canAttackPlayer)
        {
            return GameRules.GetValidAttacks(attack, out canAttackPlayer);
        }

        public void AttackCard(IGameCard card)
        {
            GameRules.AttackCard(card);
        }

        public void Debug_CreateCard(IGamePlayer player, CardList target, CardName cardName)
        {
            // CardName.None deals nothing.
            if (cardName == CardName.None)
                return;

            // Deals exactly one card with the given name into the target list and does not reset
            // the view, unlike the two methods below.
            GameRules.Dealer
                .AsDealer()
                .To(target)
                .Cards(1)
                .Named(cardName)
                .Deal(false);
        }
    
        public void Debug_CreateCardInHand(IGamePlayer player, CardName cardName)
        {
            if (cardName == CardName.None)
                return;

            GameRules.Dealer
                .AsDealer()
                .To(player.Hand)
                .Cards(1)
                .Named(cardName)
                .Deal(false);
            // Passes the current state to the view after dealing, so the new card can be shown.
            View.reset(State);
        }

        public void Debug_CreateLocation(IGamePlayer player, CardName cardName)
        {
            if (cardName == CardName.None)
                return;

            GameRules.Dealer
                .AsDealer()
                .To(player.Locations)
                .Cards(1)
                .Named(cardName)
                .Deal(false);
            View.reset(State);
        }

        public void SaveState()
        {
            
        }

        public void LoadState()
        {
            
        }

        public List<Achievement> GetAchievements()
        {
            var rules = GameRules as CampaignGameRulesBase;
            // Only campaign rules carry mission achievements; any other rules get a new empty list
            // on each call.
            return rules != null ? rules.MissionData.Achievements : new List<Achievement>();
        }
        
        public void Disconnect()
        {

        }

        public void Update()
        {

        }
        
        void LogItem(string item, bool delimiter = false)
        {
            // Null or empty items are ignored and never take up log space.
            if (string.IsNullOrEmpty(item))
                return;

            // Applied before the add, so the header markers count toward the same line as the
            // text.
            if (delimiter)
                item = string.Format(DELIMITER_PATTERN, item);

            log.Add(item);
            if(log.Count > MAX_LOG_LINES)
            {
                log.RemoveAt(0);
            }
        }
    }

    public class TutorialController : GameController, ITutorialController
    {
        public TutorialController(IGameRules rules) : base(rules)
        {
        }

        /// <summary>
        /// The rules must be TutorialGameRules: with any other rules the as-cast gives null and
        /// this call throws a NullReferenceException.
        /// </summary>
        public void PlayNextStep()
        {
            (GameRules as TutorialGameRules).PlayNextStep();
        }
    }
}
