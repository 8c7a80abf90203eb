/*
 * Creates the view model for a plain map entity: a MapGridObject wrapped in a MapViewModel that
 * receives configMode and the grid object manager, with a new MapView as its content.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Media.GridObjects;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelCreatorMap : IGridObjectViewModelCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public EntityType SupportedEntityType { get { return EntityType.Map; } }

        public GridObjectViewModel Create(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode)
        {
            GridObjectViewModel newGridObjectViewModel;

            var entityGridObject = new MapGridObject(entity);
            var vm = new MapViewModel(entityGridObject, configMode)
            {
                GridObjectManager = gridObjectManager,
            };
            // The grid object copies archive mode from the view model, so this step must follow
            // the view model's construction.
            entityGridObject.IsArchiveMode = vm.IsArchiveMode;
            newGridObjectViewModel = vm;

            var userCntrl = new MapView();
            vm.ContentWindow = userCntrl;

            Log.Debug(nameof(Create), "CreateGridObjectViewModel(" + entity.Name + "): Layout loaded");

            return newGridObjectViewModel;
        }
    }
}
