/*
 * Carries the request to close a transcoding channel as a GObject whose single child, at index 0,
 * is the long channel id; FromGObject reads that child back with AsInt8.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class CloseTranscodingChannelReq : SrpcRequestObject
    {
        public long ChannelID;

        public CloseTranscodingChannelReq()
        {
            Name = CloseTranscodingChannel;
        }

        public static CloseTranscodingChannelReq FromGObject(GObject obj)
        {
            return new CloseTranscodingChannelReq()
            {
                ChannelID = obj.GetChildAt(0).AsInt8
            };
        }

        public override GObject ToGObject()
        {
            var req = new GObject(GObject.TYPE.T_DEFAULT, CloseTranscodingChannel);
            req.AddChild(new GObject(ChannelID));
            return req;
        }
    }
}
