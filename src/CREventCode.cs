/// <summary>
/// Byte event codes for network messages, one per game action, plus a separate code that ends a run
/// of cached moves.
/// </summary>
public class CREventCode
{
    public const byte StartGame = 0;
    public const byte PlayAll = 1;
    public const byte PlayCard = 2;
    public const byte DiscardCards = 3;
    public const byte AcquireCard = 4;
    public const byte EndTurn = 5;
    public const byte AttackCard = 6;
    public const byte ActivateAbility = 7;
    public const byte GameMove = 8;
    public const byte EndCachedMoves = 199;
}
