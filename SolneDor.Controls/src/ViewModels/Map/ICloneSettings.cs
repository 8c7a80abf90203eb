using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Interface for cloning settings from one map object to another
    /// </summary>
    public interface ICloneSettings
    {
        /// <summary>
        /// Overloads work on view models or on stored map elements, so settings can be copied with
        /// or without a view.
        /// </summary>
        void CopySettingsFromSelectedObject(IMapObjectViewModel selectedObject, IMapObjectViewModel newPlacedObject);
        void CopySettingsFromSelectedObject(MapElement selectedObject, MapElement newPlacedObject);
    }

    public enum ZoomMode
    {
        ZOOM_IN,
        ZOOM_OUT
    }
}
