/*
 * Asks for an open transcoding channel to be closed. It is serialized as a tagged object whose
 * only child, at index 0, is the 64-bit ChannelID that FromGObject reads back.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class CloseTranscodingChannelReq : SrpcRequestObject {
        public long ChannelID;

        public CloseTranscodingChannelReq() {
            Name = CLOSE_TRANSCODING_CHANNEL;
        }

        public static CloseTranscodingChannelReq FromGObject(GObject obj) {
            var request = new CloseTranscodingChannelReq();
            request.ChannelID = obj.GetChildAt(0).AsInt8;
            return request;
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, CLOSE_TRANSCODING_CHANNEL);

            gobject.AddChild(new GObject(ChannelID));

            return gobject;
        }
    }
}
