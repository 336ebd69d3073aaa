/*
 * Corners and sides of the screen where a tutorial message can appear.
 */
namespace CthulhuRealmsCore
{
    public enum TutorialMessageLocation
    {
        Left, Right, UpperLeft, UpperRight, BottomLeft, BottomRight
    }
}
