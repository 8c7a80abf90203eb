using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Map editing view with multi-selection, drawing mode and background image changes.
    /// </summary>
    public interface IConfigMapViewModel : IMapViewModel, IGridObjectViewModel
    {
        /// <summary>
        /// Command to delete the selected map objects.
        /// </summary>
        ICommand DeleteSelectedObjectCommand { get; }

        /// <summary>
        /// Selection can hold several objects unless IsSingleSelection is true.
        /// </summary>
        ObservableCollection<IMapObjectViewModel> SelectedObjects { get; }

        /// <summary>
        /// Retrieves the first selected map object if available.
        /// </summary>
        IMapObjectViewModel FirstSelectedObject { get; }

        /// <summary>
        /// Returns whether the first selected map object exists.
        /// </summary>
        bool FirstSelectedObjectExists { get; }

        /// <summary>
        /// Returns whether multiple selection is supported or not.
        /// </summary>
        bool IsSingleSelection { get; }

        /// <summary>
        /// Is called when someone or something has modified values.
        /// </summary>
        Action Modified { get; set; }

        /// <summary>
        /// Indicates whether the drawing mode is enabled or not.
        /// </summary>
        bool IsDrawingModeEnabled { get; set; }

        /// <summary>
        /// This action is triggered when the selected map object has been changed.
        /// </summary>
        Action SelectedObjectChanged { get; set; }

        /// <summary>
        /// Identifies the selected tabs.
        /// </summary>
        int SelectedTabIndex { get; }

        /// <summary>
        /// Determines the icon size of selected objects 
        /// </summary>
        double RelativeIconSizeOfSelectedObjects { get; set; }

        /// <summary>
        /// Writes the view model state back to the entity.
        /// </summary>
        void UpdateEntity();

        /// <summary>
        /// Deletes all selected map objects
        /// </summary>
        void DeleteSelectedObjects();

        /// <summary>
        /// Loads new background image
        /// </summary>
        /// <param name="filename">filename of the new background image</param>
        void LoadNewBackgroundImage(string filename);

    }
}
