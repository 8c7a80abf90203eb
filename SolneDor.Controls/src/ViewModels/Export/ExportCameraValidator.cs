/*
 * Checks whether a video source chosen for export still exists. It finds the source's installation
 * through the repository and asks that installation's entity agent for the source's entity by id.
 */
using Lanratra.Export.Advanced.Contract;
using SolneDor.BusinessLogic;
using System;
using VMS.Contract.Controller;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportCameraValidator : ICameraValidator
    {
        private readonly IInstallationRepository _installationRepository;

        public ExportCameraValidator(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository ?? throw new ArgumentNullException(nameof(installationRepository));
        }

        public bool CheckCamera(IVideoSourceProperties videoSourceProperties)
        {
            // Direct cast: any other IVideoSourceProperties implementation throws
            // InvalidCastException here.
            var properties = (SolneDorCayugaVideoSourceProperties)videoSourceProperties;
            var installationFacade = _installationRepository.GetInstallationFacade(properties.InstallationId);
            // Returns true only when the entity agent returns an entity for this id; a null result
            // means false.
            return installationFacade.EntityAgent.GetLightweightEntity(properties.Id) != null;
        }
    }
}
