/*
 * Builds a range service for a camera by casting its properties to
 * SolneDorCayugaVideoSourceProperties and wrapping a CameraIdentifier in a new
 * RecordingRangeService.
 */
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.Controls.RecordingRanges;
using SolneDor.Media.Adapter;
using SolneDor.Media;
using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;

namespace SolneDor.Controls.Export
{
    public class ExportRangeServiceFactory : IRangeServiceFactory
    {
        public IRangeService Create(IVideoSourceProperties camera)
        {
            // The cast throws InvalidCastException for any other IVideoSourceProperties
            // implementation, so callers must pass only SolneDorCayugaVideoSourceProperties.
            var cameraImpl = (SolneDorCayugaVideoSourceProperties)camera;
            // Id and InstallationId come only from the concrete type, while Name is read through
            // the interface; each call returns a new service instance.
            return new RecordingRangeService(new CameraIdentifier(cameraImpl.Id, camera.Name, cameraImpl.InstallationId));
        }
    }
}
