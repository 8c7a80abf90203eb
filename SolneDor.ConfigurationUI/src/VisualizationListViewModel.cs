using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The cameras and layers of a branch with how an alarm shows each (marked, detailed view, window mode, window,
    /// digital preset), for the alarm's visualization page; a change of any is passed to onChange.
    /// </summary>
    public class VisualizationListViewModel : AbstractListViewModel<VisualizationViewModel>
    {
        public VisualizationListViewModel(LightweightEntity rootEntity, Func<LightweightEntity, bool> mark,
            Func<LightweightEntity, bool> detailedAlarmView, Func<LightweightEntity, int> windowMode,
            Func<LightweightEntity, int> window, Func<LightweightEntity, long> digitalPresetID, Action onChange)
        {
            List<LightweightEntity> entities = rootEntity.FindAllEntitiesinLogicalTree(
                e => e.IsEqualOrSubtypeOf(EntityType.CAMERA) || e.IsEqualOrSubtypeOf(EntityType.VIRTUAL), true);
            entities.Sort((entity1, entity2) => string.CompareOrdinal(entity1.LocalizedName, entity2.LocalizedName));
            foreach (LightweightEntity entity in entities)
            {
                Elements.Add(new VisualizationViewModel(entity, mark(entity), detailedAlarmView(entity), windowMode(entity),
                    window(entity), digitalPresetID(entity), onChange));
            }
        }
    }
}
