using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Stops the archive streaming session of a video source. The children are VideoSourceEntityID,
    /// SessionID, in that order.
    /// </summary>
    public class GenericDVRStopArchiveStreamingReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;
        public string SessionID;

        public GenericDVRStopArchiveStreamingReq()
        {
            Name = GenericDVRStopArchiveStreaming;
        }

        public static GenericDVRStopArchiveStreamingReq FromGObject(GObject obj)
        {
            return new GenericDVRStopArchiveStreamingReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
                SessionID = obj.GetChildAt(1).AsString,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRStopArchiveStreaming, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(SessionID));
            return request;
        }
    }
}
