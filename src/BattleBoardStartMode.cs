/// <summary>
/// Ways a battle board can start: local play, two AI levels, or two tutorials.
/// </summary>
public enum BattleBoardStartMode
{
    PassAndPlay,
    EasyAI,
    HardAI,
    Tutorial1,
    Tutorial2
}
