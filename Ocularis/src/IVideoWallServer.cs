/*
 * Video wall server, started for a site and station with x and y offsets. It accepts panel layouts
 * and raises incoming monitor commands.
 */
using System;
using System.Collections.Generic;
using OcularisNet.Messages.VideoWall;

namespace Ocularis
{
    public interface IVideoWallServer
    {
        void StartVideoWallServer(int siteID, Guid stationID, int offsetX, int offsetY);

        IEnumerable<VideoWallSite> GetSites();

        void NewLayout(VideoWallPanel panel);

        event MonitorCommandReceived OnMonitorCommandReceived;

        void DisposeVideoWallServer();
    }

    /// <summary>
    /// This interface does not derive from IVideoWallServer, so callers test for it separately;
    /// both calls return bool.
    /// </summary>
    public interface IVideoWallServer2
    {
        bool JoinSite(string videoWallServerHost, int videoWallServerPort, OcularisNet.Messages.VideoWall.Server.JoinSite joinMsg, int timeoutInSeconds);

        bool LeaveSite(string videoWallServerHost, int videoWallServerPort, Guid stationID, int timeoutInSeconds);
    }

}
