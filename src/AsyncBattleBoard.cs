/*
 * Replays a received move list for an asynchronous battle. Moves up to the second-to-last end turn
 * run against the underlying controller while its NullGameView has no live view. The board is then
 * reset to that state, and the remaining moves run with the board attached, each bracketed by its
 * status text. Afterwards the last pending input is replayed and the board becomes the
 * controller's view. A failing move or an OnAbnormalSituation call ends the game and sets a flag
 * that makes later replays do nothing.
 */
using UnityEngine;
using System.Collections;
using CthulhuRealmsCore;
using System.Collections.Generic;
using System;
using System.Linq;
using com.belvaro;

/**
 * 
 * this class is responsible for 
 * async battles
 * 
 * It recieve a list of moves and display the state after each steps.
 * 
 */
public class AsyncBattleBoard : MonoBehaviour
{

    public BattleBoard board;

    public CthulhuRealmsCore.IGameController underlyingGameController;

    public StatusText statusText;

    public QualeniaAnimHelper animHelper;

    public QualeniaInputMode waitForInputMode;

    /// <summary>
    /// This flag is never cleared in this class, so once it is set every replay call returns
    /// immediately.
    /// </summary>
    private bool mAborted;

    public ServerWwwCall sendMoveCall;

    public void OnAbnormalSituation(string message)
    {
        this.mAborted = true;
        board.EndGame(message);
    }

    public void ReplayEvents(List<GameMove> moves)
    {
        if (mAborted) return;

        QualeniaLogger.Log("Replaying Events n=" + moves.Count);

        List<EndTurnMove> endTurns = moves.OfType<EndTurnMove>().ToList();
        // With fewer than two end-turn moves, nothing is fast-forwarded. Example: end turns at
        // indices 3, 9 and 14 select index 9, so moves 0 to 9 run silently and moves from 10 on
        // are shown.
        EndTurnMove lastEndturn = endTurns.Count <= 1 ? null : endTurns[endTurns.Count - 2];

        if (lastEndturn != null)
        {

            int etidx = moves.IndexOf(lastEndturn);

            QualeniaLogger.Log("Replaying Events to Null View etidx=" + etidx);

            for (int i = 0; i <= etidx; ++i)
            {
                underlyingGameController.ExecuteMove(moves[i]);
            }

            moves = moves.GetRange(etidx + 1, moves.Count - etidx - 1);

        }

        // The controller's view must be a NullGameView, or the assignment below fails.
        NullGameView nview = (underlyingGameController.View as NullGameView);

        // The reset comes after the silent phase, so the board starts from the fast-forwarded
        // state.
        board.reset(underlyingGameController.State);

        QualeniaLogger.Log("Replaying Events to Live View n=" + moves.Count);

        nview.UnderlyingView = board;

        foreach (GameMove gm in moves)
        {
            QualeniaLogger.Log("Replaying move {0}",gm);

            try
            {
                statusText.BracketText(gm.GetDescription(), () => underlyingGameController.ExecuteMove(gm));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                OnAbnormalSituation(e.Message);
                // After a failure the remaining moves are skipped, and the controller's view stays
                // the NullGameView.
                return;
            }
        }

        // An ended game skips the input replay and the player display refresh.
        if (board.gameController.State.GameEnded)
        {
            underlyingGameController.View = board;
            return;
        }

        // This runs while the NullGameView is still the controller's view; only afterwards is the
        // board attached directly.
        nview.ReplayLastInput(board);

        underlyingGameController.View = board;

        board.RefreshPlayerDisplay();
    }


    /// <summary>
    /// Works like ReplayEvents without the silent fast-forward: every move is shown on the board,
    /// starting from the controller's current state.
    /// </summary>
    public void ReplayAllGameEvents(List<GameMove> moves)
    {
        if (mAborted) return;

        NullGameView nview = (underlyingGameController.View as NullGameView);

        board.reset(underlyingGameController.State);


        nview.UnderlyingView = board;

        foreach (GameMove gm in moves)
        {
            QualeniaLogger.Log("Replaying move {0}",gm);

            try
            {
                statusText.BracketText(gm.GetDescription(), () => underlyingGameController.ExecuteMove(gm));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                OnAbnormalSituation(e.Message);
                return;
            }
        }

        if (board.gameController.State.GameEnded)
        {
            underlyingGameController.View = board;
            return;
        }

        nview.ReplayLastInput(board);

        underlyingGameController.View = board;

        board.RefreshPlayerDisplay();
    }

    public void WaitForInput()
    {
        board.cardSystem.SetInputMode(waitForInputMode);
    }

    public void NextGame()
    {
        // Resets navigation to MainScene and then opens the online menu with NextGame set to true.
        var screen = FindObjectOfType<BattleBoardScreen>();
        screen.navManager.ResetNav("MainScene");
        screen.navManager.PushScreen("OnlineMainMenu", new System.Collections.Hashtable { { "NextGame", true } });
        
    }
    
}
