using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.VideoWall
{
    /// <summary>
    /// Provides the camera using the installationID and camera entity number
    /// </summary>
    public class CameraEntityIdProvider : IEntityIdProvider
    {
        /// <summary>
        /// Installation and entity number are fixed at construction; the camera id itself is looked
        /// up on every call.
        /// </summary>
        private readonly Guid _installationID;

        private readonly int _entityNumber;

        /// <summary>
        /// Erzeugt eine Instance von <see cref="CameraEntityIdProvider"/>
        /// </summary>
        /// <param name="installationID">ID of the installation</param>
        /// <param name="entityNumber">Id of the entity</param>
        public CameraEntityIdProvider(Guid installationID, int entityNumber)
        {
            _installationID = installationID;
            _entityNumber = entityNumber;
        }

        /// <summary>
        /// Gets the id of the installed camera.
        /// </summary>
        /// <param name="entityId">Output parameter containing the id of the the camera</param>
        /// <returns>ErrorCode.Ok if the camera could be detected. Other value otherwise</returns>
        public ErrorCode GetEntityId(out long entityId)
        {
            // The lookup's error code is passed through unchanged, so entityId should only be used
            // when it is ErrorCode.Ok.
            return EntityNumberHelper.GetEntityIDForCameraNumber(_installationID, _entityNumber, out entityId);
        }
    }
}
