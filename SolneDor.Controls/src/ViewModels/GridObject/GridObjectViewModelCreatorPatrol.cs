/*
 * Shows patrol entities as grid tiles. PatrolGridObjectViewModel reuses the camera tile view model
 * but reports the patrol entity's ID. The creator opens a live PatrolGridObject, sets config mode,
 * initialises it and shows it in a CameraGridObjectView.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Controls.GridObjects;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class PatrolGridObjectViewModel : CameraGridObjectViewModel
    {
        /// <summary>
        /// The cast assumes the wrapped grid object is a PatrolGridObject; any other type throws
        /// InvalidCastException.
        /// </summary>
        private PatrolGridObject PatrolGridObject
        {
            get { return (PatrolGridObject)GridObject; }
        }
        /// <summary>
        /// Reports the patrol's own ID rather than the value the base view model would give.
        /// </summary>
        public override long EntityID
        {
            get { return PatrolGridObject.PatrolEntity.ID; }
        }
        public PatrolGridObjectViewModel(ICameraGridObject camGridObject)
            : base(camGridObject, null)
        {
        }
    }
    public class GridObjectViewModelCreatorPatrol : IGridObjectViewModelCreator
    {
        public EntityType SupportedEntityType { get { return EntityType.Patrol; } }

        public GridObjectViewModel Create(
            HeavyweightEntity entity,
            IGridObjectManager gridObjectManager,
            bool configMode)
        {
            var entityGridObject = new PatrolGridObject(entity, StreamMode.Live, null);
            var viewModel = new PatrolGridObjectViewModel(entityGridObject)
            {
                GridObjectManager = gridObjectManager,
            };
            // Config mode is set before Init, so initialisation already sees it.
            entityGridObject.IsConfigMode = configMode;
            entityGridObject.Init();
            var userCntrl = new CameraGridObjectView();
            viewModel.ContentWindow = userCntrl;
            return viewModel;
        }
    }
}
