/*
 * Handler type for IVideoWallClient.OnPanelReceived, given the received VideoWallPanel.
 */
using OcularisNet.Messages.VideoWall;

namespace Ocularis
{
    public delegate void PanelReceived(VideoWallPanel pan);
}
