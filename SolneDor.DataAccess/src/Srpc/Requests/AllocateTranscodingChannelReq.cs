/*
 * Represents the request that asks for a transcoding channel on behalf of a requester. ToGObject
 * writes the 64-bit RequesterID as the only child of a tagged object, and FromGObject reads it
 * back from child 0, so both must keep that position.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class AllocateTranscodingChannelReq : SrpcRequestObject {
        public long RequesterID;

        public AllocateTranscodingChannelReq() {
            Name = ALLOCATE_TRANSCODING_CHANNEL;
        }

        public static AllocateTranscodingChannelReq FromGObject(GObject obj) {
            AllocateTranscodingChannelReq request = new AllocateTranscodingChannelReq();
            request.RequesterID = obj.GetChildAt(0).AsInt8;

            return request;
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, ALLOCATE_TRANSCODING_CHANNEL);

            gobject.AddChild(new GObject(RequesterID));

            return gobject;
        }
    }
}
