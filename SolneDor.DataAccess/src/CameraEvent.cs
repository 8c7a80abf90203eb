/*
 * A camera-specific VMSEvent. The parameterless constructor defaults to VMS_CAM_CONNECTED, and the
 * other constructor fills every field, storing the time as a long through TimeConversion.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class CameraEvent : VMSEvent
    {
        public CameraEvent()
        {
            Type = EventType.VMS_CAM_CONNECTED;
        }

        public CameraEvent(long id, EventType type, long sid, long cid, DateTime time)
        {
            EventID = id;
            Type = type;
            SourceID = sid;
            CauseID = cid;
            TimeAsLong = TimeConversion.DateTimeToLong(time);

        }
    }
}
