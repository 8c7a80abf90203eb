using System;

namespace SolneDor.BusinessLogic.VideoWall
{
    /// <summary>
    /// Provides factory methods to retrieve wrappers for the video sink modules in the runtime.
    /// </summary>
    public interface IVideoWallRepository
    {
        /// <summary>
        /// Gets a wrapper for the sink module with the given display module number.
        /// This is needed for the module which has the Activate On Login setting active.
        /// </summary>
        /// <param name="installationID">ID of the installation of the entity</param>
        /// <param name="clientDisplayNumber">client display number configured in the module of an Access Client.</param>
        /// <returns>Wrapper for the display module of a Decoder V2 Module.</returns>
        IVideoWall GetInstanceByDisplayModuleNumber(Guid installationID, int clientDisplayNumber);
    }
}
