/*
 * Handler type for IVideoWallClient.OnStationRemoved, given a RemoveStation message.
 */
using OcularisNet.Messages.VideoWall.Client;

namespace Ocularis
{
    public delegate void StationRemoved(RemoveStation station);
}
