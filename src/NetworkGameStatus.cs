/// <summary>
/// States an online game can be in, from challenge and turn states to won, lost or rejected.
/// </summary>
public enum NetworkGameStatus
{
    Challengee,
    YourTurn,
    WaitTurn,
    Challenger,
    Won,
    Lost,
    Rejected
}
