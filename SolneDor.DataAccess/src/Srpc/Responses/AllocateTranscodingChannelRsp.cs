/*
 * Reply to a channel allocation request, carrying a 4-byte error code at child 0 and the allocated
 * 64-bit channel ID at child 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class AllocateTranscodingChannelRsp : SrpcResponseObject {
        /// <summary>
        /// Both fields start at -1, so a response that is built but never filled reports -1 for
        /// both the code and the channel ID.
        /// </summary>
        public int ErrorCode = -1;
        public long AllocatedChannelID = -1;

        public AllocateTranscodingChannelRsp() {
            Name = ALLOCATE_TRANSCODING_CHANNEL;
        }

        public static AllocateTranscodingChannelRsp FromGObject(GObject obj) {
            var response = new AllocateTranscodingChannelRsp();
            response.ErrorCode = obj.GetChildAt(0).AsInt4;
            response.AllocatedChannelID = obj.GetChildAt(1).AsInt8;
            return response;
        }

        public override string ToString() {
            return "AllocateTranscodingChannelRsp [" + Name + "]";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(ErrorCode));
            gobject.AddChild(new GObject(AllocatedChannelID));

            return gobject;
        }
    }
}
