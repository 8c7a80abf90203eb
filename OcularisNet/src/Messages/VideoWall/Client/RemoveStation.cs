/*
 * Client message naming a station to remove by site number and station Guid, both set by the
 * constructor.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client
{
    [Serializable]
    public class RemoveStation : VideoWallClientMessage
    {
        public RemoveStation(int siteID, Guid stationID)
        {
            _siteID = siteID;
            _stationID = stationID;
        }
    }
}
