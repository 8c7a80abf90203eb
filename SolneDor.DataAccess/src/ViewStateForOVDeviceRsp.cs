/*
 * Carries the error code and view state answered for a view-state request. It converts them to and
 * from a GObject map named after the request, with the code at child 0 and the state at child 1.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class ViewStateForOVDeviceRsp : SrpcResponseObject
    {
        /// <summary>
        /// Both values stay -1 until they are set or read from a GObject.
        /// </summary>
        public int ErrorCode = -1;
        public int ViewState = -1;

        /// <summary>
        /// Reads child 0 as the code and child 1 as the state, the same order ToGObject writes
        /// them.
        /// </summary>
        public static ViewStateForOVDeviceRsp FromGObject(GObject obj)
        {
            return new ViewStateForOVDeviceRsp()
            {
                ErrorCode = obj.GetChildAt(0).AsInt4,
                ViewState = obj.GetChildAt(1).AsInt4,
            };
        }

        public ViewStateForOVDeviceRsp()
        {
            Name = ViewStateForOVDevice;
        }

        public override string ToString() { return string.Format("ViewStateForOVDeviceRsp [{0}], [{1}]", Name, ErrorCode); }

        public override GObject ToGObject()
        {
            GObject retVal = new GObject(GObject.TYPE.MAP, Name);
            retVal.AddChild(new GObject(ErrorCode));
            retVal.AddChild(new GObject(ViewState));
            return retVal;
        }
    }
}
