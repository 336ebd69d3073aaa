/// <summary>
/// One participant's name, avatar key and stats; stats are filled only for challenges.
/// </summary>
public class NetworkGamePlayer
{
    public string Name;
    public string Avatar;
    public PlayerStats UserData;
}
