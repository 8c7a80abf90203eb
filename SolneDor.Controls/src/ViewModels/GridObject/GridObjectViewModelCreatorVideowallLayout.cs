/*
 * Creates the tile view model for a videowall layout entity. A VideowallScreenLayoutGridObject is
 * wrapped in a view model that receives configMode and the grid object manager, and it is
 * displayed in a MapView.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.Map;
using SolneDor.Controls.VideowallMap;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelCreatorVideowallLayout : IGridObjectViewModelCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public EntityType SupportedEntityType { get { return EntityType.VideowallLayout; } }


        public GridObjectViewModel Create(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode)
        {
            GridObjectViewModel newGridObjectViewModel;

            var entityGridObject = new VideowallScreenLayoutGridObject(entity);
            var vm = new VideowallScreenLayoutGridObjectViewModel(entityGridObject, configMode)
            {
                GridObjectManager = gridObjectManager
            };
            newGridObjectViewModel = vm;

            // The layout reuses the map view as its content window.
            var userCntrl = new MapView();
            vm.ContentWindow = userCntrl;

            Log.Debug(nameof(Create), nameof(CreateGridObjectViewModel), "CreateGridObjectViewModel(" + entity.Name + "): VideowallScreenLayout loaded");

            return newGridObjectViewModel;
        }

        /// <summary>
        /// Supplies the text passed as the second argument to Log.Debug above.
        /// </summary>
        private const string CreateGridObjectViewModel = "CreateGridObjectViewModel";
    }
}
