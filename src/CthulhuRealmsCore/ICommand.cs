/*
 * Single-method command; callers run it through Execute, with no arguments and no result.
 */
namespace CthulhuRealmsCore
{
    public interface ICommand
    {
        void Execute();
    }
}
