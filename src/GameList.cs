/*
 * Plain records that Json.NET fills from the server's game list: ListChallengeItem feeds
 * ChallengeInfo and ListGameItem feeds NetworkGame, while WsGameItem adds game id, URL, timer,
 * seed and sender fields.
 */
using System;

public class ListChallengeItem
{
    public int ChallengeId { get; set; }
    public string ChallengerName { get; set; }
    public string ChallengerAvatar { get; set; }
    public PlayerStats ChallengerUserData { get; set; }
    public string OpponentName { get; set; }
    public string OpponentAvatar { get; set; }
    public PlayerStats OpponentUserData { get; set; }
    public string MmData { get; set; }
    public DateTime DateCreated { get; set; }
    /// <summary>
    /// ChallengeInfo treats the value "Rejected" as a refused challenge; any other value leaves it
    /// open.
    /// </summary>
    public string Status { get; set; }
}

public class ListGameItem
{
    public int GameId { get; set; }
    public string PhotonGameId { get; set; }
    public string P1 { get; set; }
    public string P2 { get; set; }
    public string P1Avatar { get; set; }
    public string P2Avatar { get; set; }
    public string MmData { get; set; }
    public string ClientData { get; set; }
    /// <summary>
    /// NetworkGame treats anything other than "InProgress" as an ended game.
    /// </summary>
    public string EndReason { get; set; }
    /// <summary>
    /// 1-based player index, compared with NetworkGame.MyIdx (1 for P1, 2 for P2); the same holds
    /// for CurrentPlayerIdx.
    /// </summary>
    public int WinnerIdx { get; set; }
    public int CurrentPlayerIdx { get; set; }
    public string Timing { get; set; }
    public string Source { get; set; }
    public int Ago { get; set; }
    public string MoveToken { get; set; }
}
public class WsGameItem : ListGameItem
{
    public string WsGameId { get; set; }
    public float TimerValue { get; set; }
    public int Seed { get; set; }

    public string HttpUrl { get; set; }
    public string WsUrl { get; set; }
    public int SenderIdx { get; set; }

    /// <summary>
    /// True only when P1 equals the logged-in username.
    /// </summary>
    public bool isIP1 {
        get
        {
            if (P1 == LoginInfo.Instance.Username)
           {
                return true;
            }
            return false;
        }
    }
}
