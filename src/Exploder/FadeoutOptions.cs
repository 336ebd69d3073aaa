/*
 * How exploded fragments fade: not at all, by alpha fade, or by scaling down.
 */
namespace Exploder
{
    public enum FadeoutOptions
    {
        None,
        FadeoutAlpha,
        ScaleDown
    }
}
