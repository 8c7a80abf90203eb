/*
 * Wraps the error code returned for a stop-device request and converts it to and from a GObject
 * map named after the request, with the code as child 0.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class StopDeviceRsp : SrpcResponseObject
    {
        public int ErrorCode;

        /// <summary>
        /// Reads the error code as a 32-bit integer from child 0; the name of obj is not checked.
        /// </summary>
        public static StopDeviceRsp FromGObject(GObject obj)
        {
            return new StopDeviceRsp()
            {
                ErrorCode = obj.GetChildAt(0).AsInt4,
            };
        }

        public StopDeviceRsp()
        {
            Name = StopDevice;
        }

        public override string ToString() { return string.Format("StopDeviceRsp [{0}]", Name, ErrorCode); }

        public override GObject ToGObject()
        {
            GObject retVal = new GObject(GObject.TYPE.MAP, Name);
            retVal.AddChild(new GObject(ErrorCode));
            return retVal;
        }
    }
}
