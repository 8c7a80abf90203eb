/*
 * Base for client video wall messages carrying site number, site name and station Guid, plus
 * commands that assign video to a view port.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client
{
    [Serializable]
    public class VideoWallClientMessage : VideoWallMessage
    {
        public int _siteID;
		public string _siteName;
        public Guid _stationID;
    }

    namespace Commands
    {
        [Serializable]
        public class AssignVideo : ViewPortCommand
        {
            //AssignVideoCommand:URL:MessageTypes.Event
            public string _url;
            public MessageTypes.Event _sourceEvent;
        }

        /// <summary>
        /// Adds a start and end time, each with its UTC offset, to the assigned URL and source
        /// event.
        /// </summary>
        [Serializable]
        public class AssignVideoLoop : AssignVideo
        {
            public DateTimeOffset _startTime;
            public DateTimeOffset _endTime;
        }
    }
}
