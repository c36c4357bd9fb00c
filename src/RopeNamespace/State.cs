/*
 * Internal rope states; disabled is 0 and so is the zero default.
 */
namespace RopeNamespace
{
    internal enum State
    {
        disabled,
        increasing,
        straightening,
        decreasing,
        dragDecreasing,
        fail
    }
}
