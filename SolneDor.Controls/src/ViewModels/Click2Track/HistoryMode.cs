/*
 * Names a click-to-track history step: none, previous or next.
 */
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Click2Track
{
    public enum HistoryMode
    {
        NONE,
        PREVIOUS,
        NEXT
    }
}
