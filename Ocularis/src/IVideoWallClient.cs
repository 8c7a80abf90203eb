/*
 * Client side of the video wall. It is started and disposed explicitly, raises events for system
 * layouts, panels and removed stations, lists sites and sends monitor commands.
 */
using System.Collections.Generic;
using OcularisNet.Messages.VideoWall.Client.Commands;
using OcularisNet.Messages.VideoWall.Client;
using OcularisNet.Messages.VideoWall;

namespace Ocularis
{
    public interface IVideoWallClient
    {
        void StartVideoWallClient();

        event SystemLayoutReceived OnSystemLayoutReceived;

        event PanelReceived OnPanelReceived;

        event StationRemoved OnStationRemoved;

        IEnumerable<VideoWallSite> GetSites();

        void SendMonitorCommand(MonitorCommand monitorCommand);

        void DisposeVideoWallClient();
    }
}
