using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Starts the live stream of a video source. The children are the id, in that order.
    /// </summary>
    public class GenericDVRStartLiveStreamingReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;

        public GenericDVRStartLiveStreamingReq()
        {
            Name = GenericDVRStartLiveStreaming;
        }

        public static GenericDVRStartLiveStreamingReq FromGObject(GObject obj)
        {
            return new GenericDVRStartLiveStreamingReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRStartLiveStreaming, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            return request;
        }
    }
}
