/*
 * Editing contract for the advanced map. It covers the selection and its deletion, drawing mode
 * and the icon size of selected objects. It gets and sets map settings, converts between map
 * location and screen points, saves map elements and zooms on an icon. The owner is notified
 * through settable Action properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public interface IConfigAdvancedMapViewModel : IAdvancedMapViewModel
    {
        /// <summary>
        /// The layer the map is a tile of.
        /// </summary>
        Layers.IGridLayerViewModel SurroundingGridLayer { get; }

        ICommand DeleteSelectedObjectCommand { get; }

        ObservableCollection<IMapObjectViewModel> SelectedObjects { get; }

        IMapObjectViewModel FirstSelectedObject { get; }

        bool FirstSelectedObjectExists { get; }

        bool IsSingleSelection { get; }

        /// <summary>
        /// Modified, SelectedObjectChanged and MapSettingsChanged are settable Actions, not events,
        /// so each holds one handler and assigning replaces the previous one.
        /// </summary>
        Action Modified { get; set; }

        bool IsDrawingModeEnabled { get; set; }

        Action SelectedObjectChanged { get; set; }

        int SelectedTabIndex { get; }

        double RelativeIconSizeOfSelectedObjects { get; set; }

        Action MapSettingsChanged { get; set; }

        Control GisMapControl { get; set; }

        void UpdateEntity();

        void DeleteSelectedObjects();

        SettingsViewModel GetMapSettings();

        void SetMapSettings(SettingsViewModel mapSettings);

        Point LocationToScreen(Point p);

        Point ScreenToLocation(Point p);

        /// <summary>
        /// Failure is reported through the returned Error rather than by throwing.
        /// </summary>
        Base.Error SaveMapElements();

        void ZoomOnIcon(double x, double y, ZoomMode zoomMode);
    }
}
