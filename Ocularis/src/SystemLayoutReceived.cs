/*
 * Handler type for IVideoWallClient.OnSystemLayoutReceived, carrying a VideoWallSystem.
 */
using OcularisNet.Messages.VideoWall;

namespace Ocularis
{
    public delegate void SystemLayoutReceived(VideoWallSystem sys);
}
