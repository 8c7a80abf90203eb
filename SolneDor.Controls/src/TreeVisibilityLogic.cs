/*
 * Two tree visibility directions: top-down or bottom-up.
 */
namespace SolneDor.Controls
{
    public enum TreeVisibilityLogic
    {
        TopDown,
        BottomUp
    }
}
