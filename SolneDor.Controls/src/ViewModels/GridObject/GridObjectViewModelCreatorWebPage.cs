/*
 * Creates the tile view model for a web page entity: a WebPageGridObject, a
 * WebPageGridObjectViewModel holding the grid object manager, and a new WebPageGridObjectView as
 * its content.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Media.GridObjects;
using SolneDor.Controls.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelCreatorWebPage : IGridObjectViewModelCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public EntityType SupportedEntityType { get { return EntityType.WebPage; } }

        public GridObjectViewModel Create(HeavyweightEntity entity, IGridObjectManager gridObjectManager, bool configMode)
        {
            GridObjectViewModel newGridObjectViewModel;


            var entityGridObject = new WebPageGridObject(entity);
            // The manager is set in the initializer, so it is in place before the view is
            // attached.
            var viewModel = new WebPageGridObjectViewModel(entityGridObject)
            {
                GridObjectManager = gridObjectManager
            };
            newGridObjectViewModel = viewModel;

            var userCntrl = new WebPageGridObjectView();
            viewModel.ContentWindow = userCntrl;

            Log.Debug(nameof(Create), "CreateGridObjectViewModel(" + entity.Name + "): WebPage loaded");

            return newGridObjectViewModel;
        }
    }
}
