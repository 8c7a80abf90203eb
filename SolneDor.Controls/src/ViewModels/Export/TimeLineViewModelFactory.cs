/*
 * Builds timeline view models for export cameras. Each Create call looks up the camera's
 * lightweight entity through the entity agent, gets an image from the image cache by that entity's
 * installation and media IDs, and hands it to a new TimeLineViewModel together with the camera
 * name, the range service and the shared export controller.
 */
using System;

using SolneDor.BusinessLogic;
using SolneDor.ImageResources;

using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Player.TimeLine.ViewModels;

using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;

namespace SolneDor.Controls.ViewModels.Export 
{
    public class TimeLineViewModelFactory : ITimeLineViewModelFactory
    {
        private readonly IEntityAgent _entityAgent;
        private readonly IExportController _exportController;

        /// <summary>
        /// Both dependencies are required, and a null for either throws ArgumentNullException here.
        /// </summary>
        public TimeLineViewModelFactory(IEntityAgent entityAgent,IExportController exportController)
        {
            _entityAgent = entityAgent ?? throw new ArgumentNullException(nameof(entityAgent));
            _exportController = exportController ?? throw new ArgumentNullException(nameof(exportController));
        }
        
        public ITimeLineViewModel Create(IVideoSourceProperties camera, IRangeService rangeService, ISequence sequence)
        {
            // The camera must be a SolneDorCayugaVideoSourceProperties; any other implementation
            // throws an InvalidCastException here.
            var entity = _entityAgent.GetLightweightEntity(((SolneDorCayugaVideoSourceProperties) camera).Id);
            var imageSource = ImageCacheManager.GetImageSource(entity.InstallationID, entity.MediaID, 16);
            return new TimeLineViewModel(camera.Name, imageSource, rangeService, _exportController, sequence);
        }

        public ITimeLineViewModel Create(IVideoSourceProperties camera, IRangeService rangeService)
        {
            // The same cast as in the other overload, so any camera type other than
            // SolneDorCayugaVideoSourceProperties fails here too.
            var entity = _entityAgent.GetLightweightEntity(((SolneDorCayugaVideoSourceProperties)camera).Id);
            var imageSource = ImageCacheManager.GetImageSource(entity.InstallationID, entity.MediaID, 16);
            // Differs from the other overload only in passing no sequence.
            return new TimeLineViewModel(camera.Name, imageSource, rangeService, _exportController, null);
        }
    }
}
