/*
 * A card instance in play: wraps a CardDef with its abilities, id, location, owning player and an
 * untyped view object, and compares itself with other instances through IComparer.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public interface IGameCard : IComparer<IGameCard>
    {
        List<Ability> Abilities { get; set; } 
        Ability GetAbility(int abilityId);
        List<Ability> AllAbilities { get; }
        List<Ability> AvailableAbilities { get; }
        int CardId { get; set; }
        CardDef Card { get; set; }
        object ViewObject { get; set; }
        CardLocation Location { get; set; }
        void ResetAbilities();
        IGamePlayer Player { get; set; }
        string ToString();
    }
}
