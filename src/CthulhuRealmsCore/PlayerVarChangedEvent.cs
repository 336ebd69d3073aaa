/*
 * Describes one change to a player stat: which stat, the signed delta, the value after the change,
 * the affected player and, optionally, the card that caused it.
 */
namespace CthulhuRealmsCore
{
    public class PlayerVarChangedEvent
    {
        public PlayerVarChangedEvent(PlayerVariable varChanged, int delta, int newValue, IGamePlayer affectedPlayer, IGameCard sourceCard = null)
        {
            VarChanged = varChanged;
            Delta = delta;
            NewValue = newValue;
            SourceCard = sourceCard;
            AffectedPlayer = affectedPlayer;
        }

        public PlayerVariable VarChanged { get; set; }
        public int Delta { get; set; }
        public int NewValue { get; set; }
        public IGameCard SourceCard { get; set; }
        public IGamePlayer AffectedPlayer { get; set; }
    }
}
