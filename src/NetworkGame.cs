/*
 * Builds a list entry from a server game record: it works out which of the two players the
 * logged-in user is, reads turn, winner and end state relative to that index, and pulls each
 * side's sanity from the game's client data JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class NetworkGame : NetworkGameBase {
    public NetworkGame(ListGameItem gi) {
        Players = new[] { new NetworkGamePlayer { Name = gi.P1, Avatar = gi.P1Avatar ?? "Follower" }, new NetworkGamePlayer { Name = gi.P2, Avatar = gi.P2Avatar ?? "Follower"} };

        // Empty or null JSON strings become empty dictionaries, so key lookups below need no null
        // checks.
        MmData = parsejson(gi.MmData);
        ClientData = parsejson(gi.ClientData);

        RoomName = gi.PhotonGameId;
        Id = gi.GameId;
        SecondsAgo = gi.Ago;

        if (gi.P1 == LoginInfo.Instance.Username) {
            MyIdx = 1;
        } else if (gi.P2 == LoginInfo.Instance.Username) {
            MyIdx = 2;
        } else {
            // Throwing here lets GamesDataManager drop games the logged-in user is not part of.
            throw new UnityException("Unable to find myself");
        }

        // Server indices are 1-based like MyIdx; e.g. MyIdx 2 with WinnerIdx 2 is a win, and
        // CurrentPlayerIdx 1 then means the opponent's turn.
        IsEnded = gi.EndReason != "InProgress";
        IsMyWin = gi.WinnerIdx == MyIdx;
        IsMyTurn = gi.CurrentPlayerIdx == MyIdx;
        Token = gi.MoveToken;
    }

    // networking stuff
    public string RoomName { get; set; }

    public Dictionary<string, object> ClientData { get; set; }

    // real stats
    public Dictionary<string, object> MmData { get; set; }

    // status
    public bool IsEnded { get; set; }
    public int MyIdx { get; set; }
    public bool IsMyTurn { get; set; }
    public bool IsMyWin { get; set; }
    public string Token { get; set; }
    public override string PlayerSanity
    {
        get
        {
            // MyIdx 1 reads P1Sanity, MyIdx 2 reads P2Sanity; the opponent properties take the
            // other key.
            var sanity = GetSanityByIndex(MyIdx == 1 ? 1 : 2);
            return sanity.ToString();
        }
    }
    public override string OpponentSanity
    {
        get
        {
            var sanity = GetSanityByIndex(MyIdx == 1 ? 2 : 1);
            return sanity.ToString();
        }
    }

    public override int PlayerSanityInt
    {
        get
        {
            return GetSanityByIndex(MyIdx == 1 ? 1 : 2);
        }
    }

    public override int OpponentSanityInt
    {
        get
        {
            return GetSanityByIndex(MyIdx == 1 ? 2 : 1);
        }
    }

    private int GetSanityByIndex(int idx)
    {
        var key = string.Format("P{0}Sanity", idx);
        // Json.NET stores JSON integers as Int64 inside object, hence unboxing to Int64 before
        // narrowing to int; a missing key defaults to 50.
        return ClientData.ContainsKey(key)
            ? (int) ((Int64) ClientData[key])
            : 50;
    }

    public override NetworkGameStatus Status {
        get {
            // An ended game is Won or Lost by IsMyWin; an open one is YourTurn or WaitTurn by
            // IsMyTurn.
            return IsEnded && IsMyWin ? NetworkGameStatus.Won :
                   IsEnded && !IsMyWin ? NetworkGameStatus.Lost :
                   !IsMyTurn ? NetworkGameStatus.WaitTurn : NetworkGameStatus.YourTurn;
        }
    }
    public string Description
    {
        get
        {
            return string.Format("{0} vs {1}",
                Players[0].Name,
                Players[1].Name);
        }
    }
    public override string VsText
    {
        get
        {
            NetworkGamePlayer firstPlayer = Players[0];
            NetworkGamePlayer secondPlayer = Players[1];
            // The label names whichever player is not the logged-in user.
            if (LoginInfo.Instance.Username == Players[1].Name)
            {
                firstPlayer = Players[1];
                secondPlayer = Players[0];
            }

            return string.Format("vs\n{0}", secondPlayer.Name);
        }
    }
}
public class NetworkGameCustomField {
    public int p1sanity;
    public int p2sanity;
}
