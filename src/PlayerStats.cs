/// <summary>
/// Win counters and level record; WinsPercent gives a fraction, e.g. 3 wins in 4 games returns
/// 0.75, and 0 with no games.
/// </summary>
public class PlayerStats
{
    public int totalGames;
    public int wins;
    public LevelPoints Level;
    public decimal WinsPercent()
    {
        if (totalGames != 0)
        {
            return (decimal)wins/totalGames;
        }
        return 0;
    }
}

public class LevelPoints
{
    public int Level;
    public int LevelPart;
    public int LevelTotal;
    public bool CanLosePoints;
}
