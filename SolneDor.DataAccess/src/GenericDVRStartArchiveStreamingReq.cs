using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Starts archive streaming of a video source in a session, from a timestamp at a speed. The
    /// children are VideoSourceEntityID, SessionID, Timestamp, Speed, in that order.
    /// </summary>
    public class GenericDVRStartArchiveStreamingReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;
        public string SessionID;
        public long Timestamp;
        public long Speed;

        public GenericDVRStartArchiveStreamingReq()
        {
            Name = GenericDVRStartArchiveStreaming;
        }

        public static GenericDVRStartArchiveStreamingReq FromGObject(GObject obj)
        {
            return new GenericDVRStartArchiveStreamingReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
                SessionID = obj.GetChildAt(1).AsString,
                Timestamp = obj.GetChildAt(2).AsInt8,
                Speed = obj.GetChildAt(3).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRStartArchiveStreaming, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(SessionID));
            request.AddChild(new GObject(Timestamp));
            request.AddChild(new GObject(Speed));
            return request;
        }
    }
}
