/*
 * Progress states reported while a distance transform is being computed.
 */
namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes
    {
        Processing,
        Completed
    }
}
