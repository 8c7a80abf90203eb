/*
 * Handler type for IVideoWallServer.OnMonitorCommandReceived, given the received MonitorCommand.
 */
using OcularisNet.Messages.VideoWall.Client.Commands;

namespace Ocularis
{
    public delegate void MonitorCommandReceived(MonitorCommand monitorCommand);
}
