/*
 * Creates grid object view models for the one entity type it reports, from a heavyweight entity,
 * manager and config-mode flag.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls.Archive;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public interface IGridObjectViewModelCreator
    {
        EntityType SupportedEntityType {get;}

        GridObjectViewModel Create(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode);
    }
}
