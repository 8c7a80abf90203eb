using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls
{
    /// <summary>
    /// Puts an alarm's cameras into the tiles of the alarm window's layer.
    /// </summary>
    public interface IGridObjectHandling
    {
        /// <summary>Shows the camera at the layout position; a tile already showing it stays.</summary>
        void SetGridObjectForPosition(int position, long cameraID, Alarm alarm, GridLayerViewModel gridLayer);

        /// <summary>Shows the camera at the layout position for the triggered alarm, whose end clears the tile again.</summary>
        void ReplaceGridObjectForPosition(int position, long cameraID, TriggeredAlarm alarm, GridLayerViewModel gridLayer);
    }

    public class GridObjectHandling : IGridObjectHandling
    {
        public void SetGridObjectForPosition(int position, long cameraID, Alarm alarm, GridLayerViewModel gridLayer)
        {
            gridLayer.ReplaceGridObject(alarm.InstallationID, cameraID, position, false);
        }

        public void ReplaceGridObjectForPosition(int position, long cameraID, TriggeredAlarm alarm, GridLayerViewModel gridLayer)
        {
            gridLayer.ReplaceGridObject(alarm.InstallationID, cameraID, position, false);
            long index = GridElement.FindIndexForPosition(position, gridLayer.GridLayerEntity.GridElements);
            if (index >= 0)
            {
                var gridObject = gridLayer.GetCorrespondingGridObject(gridLayer.GridLayerEntity.GridElements[(int)index]);
                if (gridObject != null)
                {
                    gridObject.AlarmEventID = alarm.EventID;
                }
            }
        }
    }
}
