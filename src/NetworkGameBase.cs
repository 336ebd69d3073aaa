/*
 * Shared shape for list entries, games and challenges alike: two players, an id, an age in seconds
 * and a status, with NeedAction and NetworkGameComparer using that status to order the list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public abstract class NetworkGameBase
{
    public NetworkGamePlayer[] Players = new NetworkGamePlayer[2];
    public NetworkGamePlayer InputPlayer;

    public int Id { get; set; }
    public int SecondsAgo { get; set; }
    public bool NeedAction
    {
        // True for games where it is this player's turn and for incoming challenges.
        get { return Status == NetworkGameStatus.YourTurn || Status == NetworkGameStatus.Challengee; }
    }

    public abstract NetworkGameStatus Status { get; }
    public abstract string VsText { get; }
    public virtual string PlayerSanity
    {
        get { return string.Empty; }
    }
    public virtual string OpponentSanity
    {
        get { return string.Empty; }
    }

    public virtual int PlayerSanityInt
    {
        get { return 0; }
    }
    public virtual int OpponentSanityInt
    {
        get { return 0; }
    }

    public int PlayerIdx
    {
        // 1 when the logged-in user is the first player, otherwise 2.
        get { return LoginInfo.Instance.Username == Players[0].Name ? 1 : 2; }
    }

    protected Dictionary<string, object> parsejson(string s)
    {
        if (String.IsNullOrEmpty(s))
        {
            return new Dictionary<string, object>();
        }

        return JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
    }
}

public class NetworkGameComparer : IComparer<NetworkGameBase>
{
    public int Compare(NetworkGameBase x, NetworkGameBase y)
    {
        // Reversed so NeedAction true sorts first; ties fall back to smaller SecondsAgo, e.g. 30
        // before 120, newest first.
        var compared = y.NeedAction.CompareTo(x.NeedAction);
        return compared == 0
            ? x.SecondsAgo.CompareTo(y.SecondsAgo)
            : compared;
    }
}
