/*
 * When explosion fragments are deactivated: never, once outside the camera, or after a timeout.
 */
namespace Exploder
{
    public enum DeactivateOptions
    {
        Never,
        OutsideOfCamera,
        Timeout
    }
}
