/*
 * Asks for a device entity to be started. The entity ID travels as the 64-bit child at index 0 of
 * a tagged object, and FromGObject reads it from there.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class StartDeviceReq : SrpcRequestObject {
        public long EntityID;

        public StartDeviceReq()  {
            Name = START_DEVICE;
        }

        public static StartDeviceReq FromGObject(GObject obj)
        {
	        return new StartDeviceReq { EntityID = obj.GetChildAt(0).AsInt8 };
        }

        public override GObject ToGObject()
        {
	        var gobject = new GObject(GObject.TYPE.OBJECT, START_DEVICE);

	        gobject.AddChild(new GObject(EntityID));

	        return gobject;
        }
    }
}
