/*
 * Carries a GenericDVRReadNextFrame request for one video source and playback session, encoded as
 * a GObject with the long source id, the session id string and the long timestamp as children 0, 1
 * and 2.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRReadNextFrameReq : SrpcRequestObject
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

        public GenericDVRReadNextFrameReq()
        {
            Name = GenericDVRReadNextFrame;
        }

        /// <summary>
        /// Decodes by index in the order ToGObject encodes. The two long children cannot be told
        /// apart by type, so their positions alone keep the source id and the timestamp from being
        /// swapped.
        /// </summary>
        public static GenericDVRReadNextFrameReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0);
            var videoSourceID = child.AsInt8;
            child = obj.GetChildAt(1);
            var sessionId = child.AsString;
            child = obj.GetChildAt(2);
            var timestampValue = child.AsInt8;

            return new GenericDVRReadNextFrameReq
            {
                VideoSourceEntityID = videoSourceID,
                SessionID = sessionId,
                Timestamp = timestampValue
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRReadNextFrame);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(SessionID));
            request.AddChild(new GObject(Timestamp));
            return request;
        }
    }

}
