using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Click2Track;
using SolneDor.Controls.ViewModels.GridObject;

namespace SolneDor.Controls.ViewModels.Layers
{
    /// <summary>
    /// ViewModel that acts as an interface between the shown grid element view model (derived from GridObjectViewModel) and the grid view model.
    /// </summary>
    public interface IGridLayerViewModel : IDisposable
    {
        /// <summary>
        /// InstallationID together with EntityID identifies the layer, since entity IDs are unique
        /// only within one installation.
        /// </summary>
        Guid InstallationID { get; }
        long EntityID { get; }

        /// <summary>
        /// The GridLayerEntity wich is active and its saved data data could be different then what
        /// this interface delivers
        /// </summary>
        GridLayerEntity GridLayerEntity { get; }

        /// <summary>
        /// Indicates whether the buttonpanel should be shown or not
        /// </summary>
        bool HideButtonPanel { get; set; }

        /// <summary>  
        /// Contains the grid element view model(s).
        /// </summary>
        UserControl ContentWindow { get; set; }

        /// <summary>
        /// Stores the current display mode.
        /// </summary>
        DisplayMode CurrentDisplayMode { get; set; }

        /// <summary>
        /// Settable so the layer can move to another object manager, for example when switching
        /// modes.
        /// </summary>
        IGridObjectManager GridObjectManager { get; set; }

        ObservableCollection<GridObjectViewModel> GridObjects { get; }

        int NumRows { get; }
        /// <summary>
        /// Misspelled name kept as it stands; renaming it breaks every implementer and binding.
        /// </summary>
        int NumColums { get; }
        //only one layout (1x1 layout) is allowed to be auto selected if allowed (set by config) upon
        //a window open - this flag indicates that this layout is selected due to the event described above
        bool Is1x1LayerAutoSelected { get; set; }

        //is the currently selected layout the 1x1 layout
        bool Is1x1Layer { get; }

        //grid object can be dragged and dropped by the user
        bool IsDragDropAllowed { get; set; }

        /// <summary>
        /// Null when no tile is selected.
        /// </summary>
        GridObjectViewModel SelectedGridObject { get; }

        bool IsPause { get; set; }
        bool IsConfigMode { get; set; }

        /// <summary>
        /// Indicates whether this tile belongs to the alarm window tile area that displays all alarm windows.
        /// </summary>
        bool IsAlarmWindowLayer { get; set; }

        GridLayersViewModel GridLayersViewModel { get; }

        /// <summary>
        /// Triggered when the PTZ coordinates have changed during digital PTZ.
        /// </summary>
        Action DigitalPTZPositionChanged { get; set; }

        /// <summary>
        /// Specifies whether aspect ratio is maintained.
        /// </summary>
        bool KeepAspectRatio { get; set; }

        HeavyweightEntity Entity { get; }

        event Action<HeavyweightEntity> GridObjectDeselectEvent;

        event Action<HeavyweightEntity> GridObjectSelectEvent;

        /// <summary>
        /// Shows the grid layer. 
        /// </summary>
        void LayerShow();

        GridElement GetCorrespondingGridElement(GridObjectViewModel govm);
        GridObjectViewModel GetCorrespondingGridObject(GridElement gridElement);

        void SendGridObjectToFocusTile(GridObjectViewModel go);
        /// <summary>
        /// doNotRestore stops the previous tile content from being brought back when the alarm tile
        /// is cleared.
        /// </summary>
        void SendEntityToAlarmTile(Guid installationID, long entityID, GridElement alarmTile, bool doNotRestore);

        void SendEntityToFocusTile(Guid installationID, long entityID, DigitalPresetPosition digitalPresetPosition);
        /// <summary>
        /// index is the target tile position in the grid.
        /// </summary>
        void ReplaceGridObject(Guid installationID, long entityID, DigitalPresetPosition digitalZoomPosition, int index);
        GridObjectViewModel ReplaceGridObject(HeavyweightEntity newEnt, GridObjectViewModel oldGridObject, DigitalPresetPosition digitalZoomPosition = null);
        /// <summary>
        /// With the defaults, the replacement is recorded as a new history step with no prior
        /// playback state.
        /// </summary>
        PlaybackSetting ReplaceClick2TrackGridObject(long id, GridObjectViewModel oldGridObjectViewModel, PlaybackSetting playbackSetting = null, HistoryMode historyMode = HistoryMode.NONE);
        void ResetAlarmTile(Guid installationID, GridElement alarmTile);
    }
}
