/*
 * Converts a start-device request that holds one entity ID to and from a GObject map, with the ID
 * as its first child.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class StartDeviceReq : SrpcRequestObject
    {
        public long EntityID;

        public StartDeviceReq()
        {
            Name = StartDevice;
        }

        public static StartDeviceReq FromGObject(GObject obj)
        {
            // Reads the ID from child 0 as a 64-bit value, the position where ToGObject writes it.
            return new StartDeviceReq()
            {
                EntityID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            GObject retVal = new GObject(GObject.TYPE.MAP, StartDevice);
            retVal.AddChild(new GObject(EntityID));
            return retVal;
        }
    }
}
