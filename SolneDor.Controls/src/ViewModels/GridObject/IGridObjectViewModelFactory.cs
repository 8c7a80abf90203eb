using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// Builds the tile view model for an entity: a camera tile for devices, a map, web page,
    /// videowall or patrol tile for those types, an empty tile for none.
    /// </summary>
    public interface IGridObjectViewModelFactory
    {
        GridObjectViewModel CreateEmptyGridObjectViewModel();

        /// <summary>One tile of an alarm's detailed view, chosen by its position in the layer.</summary>
        GridObjectViewModel CreateDetailedAlarmGridObjectViewModel(HeavyweightEntity entity, long alarmEventTime, long formNumber, long positionInLayer);

        GridObjectViewModel CreateGridObjectViewModel(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode,
            GridPosition mediaSourcePosition, DetailedAlarmviewType detailedAlarmviewElementType, long alarmTime, bool archive = false);

        /// <summary>Playback: with a grid object manager the tile starts at time and speed.</summary>
        GridObjectViewModel CreateGridObjectViewModel(HeavyweightEntity entity, IGridObjectManager gridObjectManager, GridPosition mediaSourcePosition, long time, float playbackspeed);

        IGridObjectViewModel CreateIGridObjectViewModel(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode,
            GridPosition mediaSourcePosition, DetailedAlarmviewType detailedAlarmviewElementType, long alarmTime);
    }
}
