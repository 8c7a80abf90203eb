/*
 * Stop-device request that, unlike StartDeviceReq, stores EntityID as the tagged GObject's own
 * value, so FromGObject reads it from obj itself rather than from a child.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class StopDeviceReq : SrpcRequestObject {
        public long EntityID;

        public StopDeviceReq() {
            Name = STOP_DEVICE;
        }

        public static StopDeviceReq FromGObject(GObject obj) {
            return new StopDeviceReq {
              EntityID = obj.AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            return new GObject(STOP_DEVICE, EntityID);
        }
    }
}
