/*
 * Client video wall message with no fields of its own.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client
{
    [Serializable]
    public class GetMonitors : VideoWallClientMessage
    { }
}
