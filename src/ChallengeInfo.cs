/*
 * Turns a server challenge record into a list entry: player 0 is the challenger and player 1 the
 * opponent, and the logged-in username decides which side this client is on, which in turn drives
 * Status and VsText.
 */
using System;
using System.Linq;

public class ChallengeInfo : NetworkGameBase
{
    // Constructors
    public ChallengeInfo(ListChallengeItem challenge)
    {
        Id = challenge.ChallengeId;
        // Age in whole seconds, rounded; a challenge created 90.4 seconds ago gives 90.
        SecondsAgo = Convert.ToInt32((DateTime.UtcNow - challenge.DateCreated).TotalSeconds);
        
        Players = new[]
        {
            new NetworkGamePlayer{Name = challenge.ChallengerName, Avatar = challenge.ChallengerAvatar ?? "Follower", UserData = challenge.ChallengerUserData},
            new NetworkGamePlayer{Name = challenge.OpponentName, Avatar = challenge.OpponentAvatar ?? "Follower", UserData = challenge.OpponentUserData}
        };
        // Only these two flags are set here and one is the negation of the other, so IsChallenge
        // is true for every constructed instance unless the setters change them.
        IsChallenger = LoginInfo.Instance.Username == Players[0].Name;
        IsChallengee = !IsChallenger;
        Rejected = challenge.Status == "Rejected";
    }

    // Properties
    public bool IsChallenge
    {
        get { return IsChallengee || IsChallenger; }
    }
    public bool IsChallenger { get; set; }
    public bool IsChallengee { get; set; }
    public bool Rejected { get; set; }
    public NetworkGamePlayer Opponent
    {
        get { return Players.First(p => LoginInfo.Instance.Username != p.Name); }
    }
    public override NetworkGameStatus Status
    {
        get
        {
            // A rejected challenge shows Rejected on either side; otherwise the challengee sees
            // Challengee and the challenger sees Challenger.
            return IsChallengee && !Rejected 
                ? NetworkGameStatus.Challengee 
                : Rejected ? NetworkGameStatus.Rejected : NetworkGameStatus.Challenger;
        }
    }
    public override string VsText
    {
        get { return GetChallengeText(); }
    }

    // private methods
    private string GetChallengeText()
    {
        return IsChallengee
            ? string.Format("Challenged by {0}", Players[0].Name)
            : string.Format("Challenged {0}", Players[1].Name);
    }
}
