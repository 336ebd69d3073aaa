/*
 * Processing stages for the exploder, with None first and TaskMax last.
 */
namespace Exploder
{
    public enum TaskType
    {
        None,
        Preprocess,
        ProcessCutter,
        IsolateMeshIslands,
        PostprocessExplode,
        PostprocessCrack,
        TaskMax
    }
}
