/*
 * Turns an export camera description into a preview view model. It loads the camera's entity, gets
 * its grid object view model, marks that view model as shown and wraps it in
 * ExportCameraGridObjectViewModel. Only SolneDorCayugaVideoSourceProperties cameras get that far;
 * any other input ends in an exception.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using VMS.Contract.Controller;
using Lanratra.Export.Advanced.UI.ViewModels;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Export
{
    /// <summary>
    /// Builds preview view models only for SolneDorCayugaVideoSourceProperties cameras; any other
    /// camera type throws.
    /// </summary>
    public class ExportCameraGridObjectViewModelFactory : IExportVideoSourceViewModelFactory
    {
        private readonly IEntityAgent _entityAgent;
        private readonly IGridObjectManager _gridObjectManager;

        public ExportCameraGridObjectViewModelFactory(IEntityAgent entityAgent, IGridObjectManager gridObjectManager)
        {
            _entityAgent = entityAgent ?? throw new ArgumentNullException(nameof(entityAgent));
            _gridObjectManager = gridObjectManager ?? throw new ArgumentNullException(nameof(gridObjectManager));
        }

        public IExportVideoSourceViewModel Create(IVideoSourceProperties camera, IVideoController videoController = null)
        {
            // Any other camera type, and a null camera, fails this cast and falls through to the
            // final throw.
            var solneDorCayugaVideoSourceProperties = camera as SolneDorCayugaVideoSourceProperties;
            if (solneDorCayugaVideoSourceProperties != null)
            {
                VideoSourceEntity heavyweightEntityByID =
                    _entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(
                        solneDorCayugaVideoSourceProperties.Id, null).ReturnValue;
                // GetInstance can yield a view model of another type; the as cast turns that into
                // null, which leads to the throw below.
                var cameraGridObjectViewModel =
                    GridObjectViewModel.GetInstance(heavyweightEntityByID, _gridObjectManager, false) as CameraGridObjectViewModel;

                
                if (cameraGridObjectViewModel != null)
                {
                    // OnGridObjectShow runs before the wrapper is built, so before the wrapper
                    // subscribes to the first frame time change.
                    cameraGridObjectViewModel.OnGridObjectShow();
                    return new ExportCameraGridObjectViewModel(cameraGridObjectViewModel, camera);
                }
                throw new Exception(
                    "Exception in ExportCameraGridObjectViewModelFactory.Create! CameraGridObjectViewModel is null!");
            }
            throw new Exception(
                "Exception in ExportCameraGridObjectViewModelFactory.Create! Camera must be a CayugaVideoSourceProperties instance!");
        }
    }
}
