/*
 * Extends the map view model with moving the map by integer X and Y deltas.
 */
namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public interface IAdvancedMapViewModel : IMapViewModel
    {
        void MoveMap(int deltaX, int deltaY);
    }
}
