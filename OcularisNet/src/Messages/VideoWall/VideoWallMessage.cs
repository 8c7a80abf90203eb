/*
 * Empty root type of the video wall message hierarchy.
 */
using System;

namespace OcularisNet.Messages.VideoWall
{
    [Serializable]
    public class VideoWallMessage
    {}
}
