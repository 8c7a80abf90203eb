/*
 * Looks up the video wall for an installation's client display number and returns it wrapped in a
 * VideoWallAdapter, or null when the lookup finds none.
 */
using System;

namespace SolneDor.BusinessLogic.VideoWall
{
    public class VideoWallRepository : IVideoWallRepository
    {
        public IVideoWall GetInstanceByDisplayModuleNumber(Guid installationID, int clientDisplayNumber)
        {
            VideoWallInterface inst = VideoWallInterface.GetInstanceByDisplayModuleNumber(installationID, clientDisplayNumber);
            if (inst != null)
            {
                return new VideoWallAdapter(inst);
            }
            return null;
        }
    }
}
