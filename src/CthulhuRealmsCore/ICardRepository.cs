/*
 * Supplies card definitions: a full load, the common set, three named starter cards, lookup by
 * CardName and how many of each card the box holds.
 */
using System.Collections.Generic;
namespace CthulhuRealmsCore
{
    public interface ICardRepository
    {
        List<CardDef> Load();
        List<CardDef> Common { get; }
        CardDef Goon { get; }
        CardDef Follower { get; }
        CardDef Initiate { get; }
        CardDef GetCard(CardName name);
        Dictionary<CardDef, int> BoxCounts { get; }
    }
}
