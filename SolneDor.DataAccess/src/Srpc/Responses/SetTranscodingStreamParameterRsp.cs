/*
 * Reply to a stream-parameter request carrying only a 4-byte error code at child 0, which stays -1
 * if never set. ToString reports the request name rather than the code.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class SetTranscodingStreamParameterRsp : SrpcResponseObject {
        public int ErrorCode = -1;

        public SetTranscodingStreamParameterRsp() {
            Name = SET_TRANSCODING_STREAM_PARAMETER;
        }

        public static SetTranscodingStreamParameterRsp FromGObject(GObject obj) {
            var response = new SetTranscodingStreamParameterRsp();
            response.ErrorCode = obj.GetChildAt(0).AsInt4;
            return response;
        }

        public override string ToString() {
            return "SetTranscodingStreamParameterRsp [" + Name + "]";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(ErrorCode));

            return gobject;
        }
    }
}
