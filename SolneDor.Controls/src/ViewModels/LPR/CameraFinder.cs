/*
 * Resolves the camera entity for a lane id. It loads the lane from the entity repository, picks a
 * camera id by the lane's type, and then loads that camera id from the repository again. An LPR
 * lane takes the camera id of the recognition agent's LPR lane record, and an LPR VCA lane takes
 * the camera id of the channel under its logical parent. A missing lane, a missing channel or any
 * other lane type yields -1, and that -1 is still passed to the second lookup.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.LPR
{
    internal class CameraFinder : ICameraFinder
    {
        private readonly IEntityRepository _entityRepository;
        private readonly IRecognitionAgent _recognitionAgent;

        internal CameraFinder(IEntityRepository entityRepository, IRecognitionAgent recognitionAgent)
        {
            _entityRepository = entityRepository;
            _recognitionAgent = recognitionAgent;
        }

        /// <inheritdoc />
        public LightweightEntity GetCameraForLane(long laneId)
        {
            // The id comes from the private overload, which takes the lane entity, so the
            // repository is queried twice: once for the lane and once for the camera.
            var cameraId = GetCameraForLane(_entityRepository.GetLightweightEntity(laneId));
            return _entityRepository.GetLightweightEntity(cameraId);
        }

        private long GetCameraForLane(LightweightEntity lane)
        {
            if (lane == null)
            {
                // just return -1, which is default if unknown.
                return -1;
            }

            var cameraId = -1L;

            // Both checks accept subtypes, and the LPR lane check runs first. A type that matches
            // neither check keeps the initial -1.
            if (_entityRepository.IsEqualOrSubtypeOf(EntityType.ET_LPR_LANE, lane.Type))
            {
                cameraId = GetCameraForLprLane(_recognitionAgent.GetLprLane(lane.ID));
            }
            else if (_entityRepository.IsEqualOrSubtypeOf(EntityType.ET_LPR_VCA_LANE, lane.Type))
            {
                cameraId = GetCameraForLprVcaLane(lane);
            }

            return cameraId;
        }

        private long GetCameraForLprLane(LPRLane lprLane)
        {
            return lprLane.CameraID;
        }

        private long GetCameraForLprVcaLane(LightweightEntity lprVcaLane)
        {
            // The VCA lane's camera is not stored on the lane itself. It is read from the channel
            // found under the lane's logical parent id.
            var channel = _recognitionAgent.GetLprVcaChannel(lprVcaLane.LogicalParentID);
            return channel?.CameraID ?? -1L;
        }
    }
}
