/*
 * Contract for lowering a value by a given float amount.
 */
namespace ProgressBar.Utils
{
    public interface IDecrementable
    {
        void DecrementValue(float dec);
    }
}
