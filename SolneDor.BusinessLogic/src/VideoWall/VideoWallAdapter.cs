/*
 * Exposes a VideoWallInterface as an IVideoWall by forwarding each call to the wrapped instance
 * and returning its error code unchanged.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;

namespace SolneDor.BusinessLogic.VideoWall
{
    internal class VideoWallAdapter : IVideoWall
    {
        private readonly VideoWallInterface _videoWallInterface;

        /// <summary>
        /// The argument isn't null-checked; VideoWallRepository only constructs this with a
        /// non-null instance.
        /// </summary>
        internal VideoWallAdapter(VideoWallInterface videoWallInterface)
        {
            _videoWallInterface = videoWallInterface;
        }

        public ErrorCode SendLayerToVideowall(GridLayerEntity layerEntity)
        {
            return _videoWallInterface.SendLayerToVideowall(layerEntity);
        }

        public ErrorCode SendEntityToVideowallLocalTile(Guid installationID, long entityID, int localTileIndex)
        {
            // An empty string is always passed as the fourth argument, which the IVideoWall
            // signature doesn't expose.
            return _videoWallInterface.SendEntityToVideowallLocalTile(installationID, entityID, localTileIndex, "");
        }
    }
}
