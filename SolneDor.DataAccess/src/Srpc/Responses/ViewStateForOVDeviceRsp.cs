/*
 * SRPC reply carrying an error code and a view state, converted to and from a GObject whose
 * children are the error code first and the view state second.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses
{
	/// <summary>
	/// Response carrying the current view state for a OV device.
	/// </summary>
	public class ViewStateForOVDeviceRsp : SrpcResponseObject
	{
        /// <summary>
        /// Both fields stay -1 until FromGObject fills them from the reply.
        /// </summary>
        public int ErrorCode = -1;

        public int ViewState = -1;

        public ViewStateForOVDeviceRsp()
		{
            Name = SrpcObject.VIEW_STATE_FOR_OV_DEVICE;
		}

        public new static ViewStateForOVDeviceRsp FromGObject(GObject obj)
		{
            ViewStateForOVDeviceRsp inst = new ViewStateForOVDeviceRsp();
            // Child order must match ToGObject: index 0 is the error code, index 1 the view state.
            inst.ErrorCode = obj.GetChildAt(0).AsInt4;
            inst.ViewState = obj.GetChildAt(1).AsInt4;
            return inst;
        }

        public override string ToString()
        {
            // Shows only the name and error code; ViewState is not included.
            return String.Format("ViewStateForOVDeviceRsp [{0}], [{1}]", Name, ErrorCode);
        }

        public override GObject ToGObject()
        {
            GObject oReq = new GObject(GObject.TYPE.SRPC, Name, false);
            oReq.AddChild(new GObject(ErrorCode));
            oReq.AddChild(new GObject(ViewState));

            return oReq;
        }
    }
}
