/*
 * Wraps a local game controller for network play: queries, state, view and game log pass straight
 * through to the wrapped controller, while each player action is packaged as a move carrying the
 * current player's id and handed to the SendMove delegate instead of being applied here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using CthulhuRealmsCore;
using UnityEngine;

public class NetworkGameController : IGameController
{
    /// <summary>
    /// Receives every outgoing move; this class never applies moves to State itself.
    /// </summary>
    public SendMoveDelegate SendMove;

    public NetworkGameController(GameController controller, SendMoveDelegate sendMoveDelegate)
    {
        Controller = controller;
        SendMove = sendMoveDelegate;
    }

    public IGameController Controller { get; set; }
    public IGameView View
    {
        get { return Controller.View; }
        set { Controller.View = value; }
    }
    /// <summary>
    /// Stored on this wrapper only; it is not forwarded to the wrapped controller.
    /// </summary>
    public IGameRules GameRules { get; set; }
    public void StartGame() { Controller.StartGame(); }
    
    public void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities)
    {
        // State.CurrentPlayer is read when the move is built, so State must be set on the wrapped
        // controller first.
        SendMove(new ActivateAbilityMove(State.CurrentPlayer.PlayerId, abilities));
    }

    public void ExecuteMove(GameMove move)
    {
        SendMove(move);
    }

    public string GetGameLog()
    {
        return Controller.GetGameLog();
    }

    public void DiscardCards(IList<IGameCard> cards)
    {
        SendMove(new DiscardCardMove(State.CurrentPlayer.PlayerId, cards.ToList()));
    }

    public void PlayCard(IGameCard gameCard)
    {
        SendMove(new PlayCardMove(State.CurrentPlayer.PlayerId, gameCard));
    }

    public void PlayAll(List<IGameCard> gameCards)
    {
        // Only the number of cards is sent, not the cards themselves.
        SendMove(new PlayAllMove(State.CurrentPlayer.PlayerId, gameCards.Count));
    }

    public void AcquireCard(IGameCard gameCard)
    {
        SendMove(new AcquireCardMove(State.CurrentPlayer.PlayerId, gameCard));
    }

    public void AttackCard(IGameCard card)
    {
        // The wrapped controller is passed into the move along with the target card.
        SendMove(new AttackCardMove(State.CurrentPlayer.PlayerId, card, Controller));
    }

    public void EndTurn()
    {
        var move = new EndTurnMove(State.CurrentPlayer.PlayerId);
        SendMove(move);
    }
    
    public void Concede(int winnerId)
    {
        SendMove(new ConcedeMove(State.CurrentPlayer.PlayerId));
    }

    public void ForceEndTurn()
    {
        // Same move type as EndTurn, built with an extra true flag.
        SendMove(new EndTurnMove(State.CurrentPlayer.PlayerId, true));
    }

    public bool CanAcquireCard(IGameCard gameCard)
    {
        return Controller.CanAcquireCard(gameCard);
    }

    public IEnumerable<IGameCard> GetTargetableCards(SelectCardAbility ability)
    {
        return Controller.GetTargetableCards(ability);
    }

    public IEnumerable<IGameCard> GetValidAttacks(out bool canAttackPlayer)
    {
        return Controller.GetValidAttacks(out canAttackPlayer);
    }

    public IEnumerable<IGameCard> GetValidAttacks(int attack, out bool canAttackPlayer)
    {
        return Controller.GetValidAttacks(attack, out canAttackPlayer);
    }

    public IGameState State
    {
        get { return Controller.State; }
        set { Controller.State = value; }
    }

    public void Debug_CreateCardInHand(IGamePlayer player, CardName cardName)
    {
        Controller.Debug_CreateCardInHand(player, cardName);
    }

    public void Debug_CreateLocation(IGamePlayer player, CardName cardName)
    {
        Controller.Debug_CreateLocation(player, cardName);
    }

    public void SaveState()
    {
    }

    public void LoadState()
    {
    }

    public List<Achievement> GetAchievements()
    {
        // Returns a new empty list on each call.
        return new List<Achievement>();
    }
}
