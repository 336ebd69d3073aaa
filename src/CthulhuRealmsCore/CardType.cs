/*
 * The three card types: entity, artifact or location.
 */
namespace CthulhuRealmsCore
{
    public enum CardType
    {
        Entity,
        Artifact,
        Location
    }

}
