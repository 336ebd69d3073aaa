/// <summary>
/// Json.NET target for the games-list reply that GamesDataManager reads after each refresh request.
/// </summary>
public class ListGamesResponse
{
    public string Result;
    public bool inqueue;
    public string avatar;
    public string disabledMessage;
    public string[] Purchases;

    // list of games
    public ListGameItem[] games;
    public ListChallengeItem[] challenges;

    public PlayerStats asynchronousdata;
    public PlayerStats realtimedata;
}
