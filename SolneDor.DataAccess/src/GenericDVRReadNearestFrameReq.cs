/*
 * Carries a GenericDVRReadNearestFrame request for one video source and playback session, encoded
 * as a GObject with the long source id, the session id string and the long timestamp at children 0
 * to 2.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRReadNearestFrameReq : SrpcRequestObject
    {
        public long VideoSourceEntityID
        {
            get;
            set;
        }

        public string SessionID
        {
            get;
            set;
        }

        public long Timestamp
        {
            get;
            set;
        }

        public GenericDVRReadNearestFrameReq()
        {
            Name = GenericDVRReadNearestFrame;
        }

        /// <summary>
        /// Reads the three children in the order ToGObject adds them. Reordering only one method
        /// would put the source id and the timestamp into each other's fields, since both are
        /// longs.
        /// </summary>
        public static GenericDVRReadNearestFrameReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0);
            var videoSourceID = child.AsInt8;
            child = obj.GetChildAt(1);
            var sessionId = child.AsString;
            child = obj.GetChildAt(2);
            var timestampValue = child.AsInt8;

            return new GenericDVRReadNearestFrameReq
            {
                VideoSourceEntityID = videoSourceID,
                SessionID = sessionId,
                Timestamp = timestampValue
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRReadNearestFrame);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(SessionID));
            request.AddChild(new GObject(Timestamp));
            return request;
        }
    }
}
