/*
 * Generic factory producing grid layer view models of type T from a heavyweight entity and grid
 * object manager. Overloads add config-mode and play suppression, a digital preset with media time
 * and speed, or both with an optional zoom position. A further method builds the alarm window
 * layer.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;

namespace SolneDor.Controls.ViewModels.Layers
{
    public interface IGridLayerViewModelFactory<T> where T : IGridLayerViewModel
    {
        T CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay);

        T CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, long digitalPresetID, DateTime mediaTime, float speed);

        T CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, long digitalPresetID, DigitalPresetPosition digitalZoomPosition = null);

        T CreateAlarmWindowGridLayer();
    }
}
