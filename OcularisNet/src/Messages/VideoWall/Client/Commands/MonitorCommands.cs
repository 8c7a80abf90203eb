/*
 * Base for commands aimed at one monitor by number, plus a layout command carrying its
 * configuration as a string.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client.Commands
{
    [Serializable]
    public abstract class MonitorCommand : VideoWallClientMessage
    {
        public int _monitorId;
    }

    [Serializable]
    public class SetLayout : MonitorCommand
    {
        public string _layoutConfig;
    }
}
