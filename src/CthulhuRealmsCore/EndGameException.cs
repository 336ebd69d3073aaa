/*
 * Subclass of CthulhuException that adds no members of its own.
 */
namespace CthulhuRealmsCore
{
    public class EndGameException : CthulhuException
    {
    }
}
