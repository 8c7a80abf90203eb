/*
 * Three tree loading options: all, branch or path.
 */
namespace SolneDor.Controls
{
    public enum TreeLoadingLogic
    {
        All,
        Branch,
        Path
    }
}
