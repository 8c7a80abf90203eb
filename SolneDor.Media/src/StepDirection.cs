/*
 * Direction in which to step from a timestamp when picking an image.
 */
namespace SolneDor.Media
{
    public enum StepDirection
    {
        Nearest,
        Next,
        Previous,
        Both
    }
}
