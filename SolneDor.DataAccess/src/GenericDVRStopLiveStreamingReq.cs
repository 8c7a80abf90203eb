using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Stops the live stream of a video source. The children are the id, in that order.
    /// </summary>
    public class GenericDVRStopLiveStreamingReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;

        public GenericDVRStopLiveStreamingReq()
        {
            Name = GenericDVRStopLiveStreaming;
        }

        public static GenericDVRStopLiveStreamingReq FromGObject(GObject obj)
        {
            return new GenericDVRStopLiveStreamingReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRStopLiveStreaming, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            return request;
        }
    }
}
