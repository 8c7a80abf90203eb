/*
 * Converts a stop-device request that holds one entity ID to and from a GObject, using the ID as
 * child 0.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class StopDeviceReq : SrpcRequestObject
    {
        public long EntityID;

        public StopDeviceReq()
        {
            Name = StopDevice;
        }

        public static StopDeviceReq FromGObject(GObject obj)
        {
            // Reads the value from child 0, where ToGObject writes it.
            return new StopDeviceReq()
            {
                EntityID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            // Unlike the start request, this is built as a SEQ rather than a MAP, with the ID as
            // its only unnamed child.
            GObject retVal = new GObject(GObject.TYPE.SEQ, StopDevice);
            retVal.AddChild(new GObject(EntityID));
            return retVal;
        }
    }
}
