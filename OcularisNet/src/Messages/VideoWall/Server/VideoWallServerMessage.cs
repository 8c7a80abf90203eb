/*
 * Base for server video wall messages, carrying a site number and name.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Server
{
    [Serializable]
    public class VideoWallServerMessage : VideoWallMessage
    {
        public int _siteID;
		public string _siteName;
    }
}
