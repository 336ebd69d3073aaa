/// <summary>
/// Switches groups of objects on a game-list button to show a network game's status. Each status
/// entry holds the objects tied to one state. SetGame first turns every object off, then picks one
/// status from the game: rejected, challenger or challengee for a challenge, and won, lost, your
/// turn or waiting for other games. The matching entry's objects are then turned on.
/// </summary>
[System.Serializable]
public class OnlineGameButtonStateInfo
{
    public NetworkGameStatus ButtonState;
    public UnityEngine.GameObject[] actives;

    public bool active
    {
        set
        {
            foreach (var item in actives)
            {
                // Only ever switches objects on: false leaves an already active object active.
                // Objects are cleared only by Reset.
                item.SetActive(value || item.activeSelf);
            }
        }
    }

    public void Reset()
    {
        foreach (var item in actives)
        {
            item.SetActive(false);
        }
    }
}

public class OnlineGameButton : UnityEngine.MonoBehaviour
{
    public OnlineGameButtonStateInfo[] stateInfo;

    public void SetState(NetworkGameStatus state)
    {
        foreach (var item in stateInfo)
        {
            // Entries that do not match receive false, which leaves their objects as they were, so
            // ResetActives must run before this.
            item.active = item.ButtonState == state;
        }
    }

    void ResetActives()
    {
        foreach (var item in stateInfo)
        {
            item.Reset();
        }
    }

    public void SetGame(NetworkGameBase g)
    {
        ResetActives();

        // Any game that is not a ChallengeInfo is treated as a NetworkGame.
        if (g is ChallengeInfo)
        {
            if ((g as ChallengeInfo).Rejected)
            {
                SetState(NetworkGameStatus.Rejected);
            }
            else
            {
                SetState((g as ChallengeInfo).IsChallenger ? NetworkGameStatus.Challenger : NetworkGameStatus.Challengee);
            }
        }

        else
        {
            if ((g as NetworkGame).IsEnded)
            {
                SetState((g as NetworkGame).IsMyWin ? NetworkGameStatus.Won : NetworkGameStatus.Lost);

            }
            else
            {
                SetState((g as NetworkGame).IsMyTurn ? NetworkGameStatus.YourTurn : NetworkGameStatus.WaitTurn);

            }

        }
    }
}
