/// <summary>
/// Profile data saved as JSON in prefs; the constructor guarantees both stats objects are non-null.
/// </summary>
public class PlayerProfile
{
    public PlayerProfile()
    {
        AsyncStats = new PlayerStats();
        RealtimeStats = new PlayerStats();
    }
    
    public string Avatar { get; set; }
    public PlayerStats AsyncStats { get; set; }
    public PlayerStats RealtimeStats { get; set; }
}
