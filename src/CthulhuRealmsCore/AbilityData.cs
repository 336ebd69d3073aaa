/*
 * Saved activation flag of one card ability, matched back by hash.
 */
namespace CthulhuRealmsCore
{
    public class AbilityData
    {
        public string Hash { get; set; }
        public bool Activated { get; set; }
    }
}
