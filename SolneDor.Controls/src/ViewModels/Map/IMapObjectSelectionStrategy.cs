namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Selection strategy for IMapObjectViewModel.
    /// If the interface is implemented, use it only for a single selected map object.
    /// </summary>
    internal interface IMapObjectSelectionStrategy
    {
        /// <summary>
        /// Called when a single object becomes selected; not meant for multi-selection.
        /// </summary>
        void OnObjectSelected(IMapObjectViewModel newSelected);
    }
}
