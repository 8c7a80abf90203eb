using JetBrains.Annotations;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.EntityTree;


namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Common map behaviour for user mode and edit mode.
    /// </summary>
    public interface IMapViewModel : IGridObjectViewModel
    {
        bool LassoModeAvailable { get; set; }

        bool LassoModeEnabled { get; set; }

        bool EyeOptionsAvailable { get; set; }

        bool ShowFieldOfView { get; set; }

        /// <summary>
        /// Whether a click on a map object opens the object in a layer of its own.
        /// </summary>
        bool Show1x1LayerAllowed { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        /// <summary>
        /// Returns the configMode information from the viewModel
        /// </summary>
        bool IsConfigMode { get; }

        /// <summary>
        /// This factor is used to independent from the screen resolution
        /// </summary>
        double ScreenScaleFactor { get; }

        void OnObjectGotFocus(IMapObjectViewModel mapObjectViewModel);
        void OnMouseEnterIcon(IMapObjectViewModel mapObjectViewModel);
        void OnMouseLeaveIcon(IMapObjectViewModel mapObjectViewModel);
    }

    /// <summary>
    /// Implemented by map views that zoom or scroll on mouse wheel steps.
    /// </summary>
    public interface IMouseWheelEventReceiver
    {
        void MouseWheelUp();
        void MouseWheelDown();
    }
}
