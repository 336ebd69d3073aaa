/*
 * Drives the computer opponent's turn one move at a time. The current player's AI supplies its
 * moves as an enumerator, which is created on first use and dropped at EndTurnMove so that the
 * next turn starts a fresh one. When fast-forwarding, WaitForInput schedules DoNextMove after a
 * short delay. Otherwise it pushes an input mode and waits for ExecuteNextMove to be called. Each
 * move is announced through the status text before the game controller executes it.
 */
using CthulhuRealmsCore;
using System.Collections.Generic;
using UnityEngine;

public class BattleBoardAi : MonoBehaviour
{
    public BattleBoard battleBoard;
    public QualeniaInputMode aiInputMode;
    private IEnumerator<GameMove> mNextMoveEnum;

    private IEnumerator<GameMove> move_enum
    {
        get
        {
            if (mNextMoveEnum == null)
            {
                if (mNextMoveEnum == null)
                {
                    Debug.Log("BeginTurn() called");
                    mNextMoveEnum = battleBoard.gameController.State.CurrentPlayer.AI.BeginTurn(battleBoard.gameController);
                }
            }
            return mNextMoveEnum;
        }
    }

    public void WaitForInput()
    {
        if (fastForward || NextTurnSettings.FastForward)
        {
            Debug.Log("BattleBoardAi.WaitForInput(): Fast forwarding AI Move");
            Invoke("DoNextMove", fastForwardDelay);
        }
        else
        {
            Debug.Log("BattleBoardAi.WaitForInput(): Waiting for AI Input");
            aiInputMode.PushInputMode();
        }
    }

    public bool fastForward;
    public StatusText statusText;
    public float fastForwardDelay = 0.1f;

    public void SetFastForward()
    {
        fastForward = true;
    }

    public void FastForward()
    {
        fastForward = true;
        ExecuteNextMove();
    }

    void DoNextMove()
    {
        GameMove nextMove;
        // Null entries yielded by the AI are skipped. Running out of moves before an EndTurnMove
        // is treated as an error.
        while (true)
        {
            if (!move_enum.MoveNext())
            {
                throw new UnityException("Reached end of AI without EndTurn!");
            }
            nextMove = move_enum.Current;
            if (nextMove != null)
            {
                break;
            }
        }

        // Stop playing our fast-forward if we reached the end of our turn
        if (nextMove is EndTurnMove)
        {
            mNextMoveEnum = null;
            fastForward = false;
        }

        Debug.Log("Executing " + nextMove.GetDescription());
        statusText.BracketText(nextMove.GetDescription(), () => { battleBoard.gameController.ExecuteMove(nextMove); });
    }

    public void ExecuteNextMove()
    {
        battleBoard.nullInput();
        DoNextMove();
    }
}
