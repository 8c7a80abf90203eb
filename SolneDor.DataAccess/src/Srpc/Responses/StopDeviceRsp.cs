/*
 * Reply to a stop-device request holding one 4-byte error code at child 0. Unlike most responses
 * here, ErrorCode starts at 0 rather than -1 when it is left unset.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class StopDeviceRsp : SrpcResponseObject {
        public int ErrorCode;

        public static StopDeviceRsp FromGObject(GObject obj) {
            var response = new StopDeviceRsp();
            response.ErrorCode = obj.GetChildAt(0).AsInt4;
            return response;
        }

        public StopDeviceRsp() {
            Name = STOP_DEVICE;
        }

        public override string ToString() {
            return "StopDeviceRsp [" + Name + "]";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(ErrorCode));

            return gobject;
        }
    }
}
