/*
 * Reply to a close-channel request whose only content is a 4-byte error code at child 0. ErrorCode
 * stays -1 until it is set or read from a GObject.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class CloseTranscodingChannelRsp : SrpcResponseObject {
        public int ErrorCode = -1;

        public CloseTranscodingChannelRsp() {
            Name = CLOSE_TRANSCODING_CHANNEL;
        }

        public static CloseTranscodingChannelRsp FromGObject(GObject obj) {
            var response = new CloseTranscodingChannelRsp();
            response.ErrorCode = obj.GetChildAt(0).AsInt4;
            return response;
        }

        /// <summary>
        /// Prints only the request name, not the error code.
        /// </summary>
        public override string ToString() {
            return "CloseTranscodingChannelRsp [" + Name + "]";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(ErrorCode));

            return gobject;
        }
    }
}
