/*
 * Wraps a list of preset position entities as a read-only Result; the list is stored as given, not
 * copied.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Camera
{
    public class PreSetPositions
    {
        public List<PresetPositionEntity> Result { get; }

        public PreSetPositions(List<PresetPositionEntity> newPresetPositionsEventArgs)
        {
            Result = newPresetPositionsEventArgs;
        }
    }
}
