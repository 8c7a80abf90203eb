/*
 * Request that asks for the view state of one video analysis channel, converted to and from a
 * GObject whose single child is the channel ID.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests
{
	/// <summary>
    /// Request for getting the current view state for a OV device
	/// </summary>
    public  class ViewStateForOVDeviceReq : SrpcRequestObject  
	{
        public long VideoAnalysisChannelID;

		public ViewStateForOVDeviceReq() : base()
		{
            Name = SrpcObject.VIEW_STATE_FOR_OV_DEVICE;
		}

		#region Overrides

		public new static ViewStateForOVDeviceReq FromGObject(GObject obj)
		{
            ViewStateForOVDeviceReq inst = new ViewStateForOVDeviceReq();
            // The first child is read as an 8-byte integer; ToGObject must keep the channel ID as
            // that first child.
            inst.VideoAnalysisChannelID = obj.GetChildAt(0).AsInt8;
			return inst;
		}
		
		public override GObject ToGObject()
		{	
			GObject oReq = new GObject(GObject.TYPE.SRPC , SrpcObject.VIEW_STATE_FOR_OV_DEVICE, false );	

			oReq.AddChild(new GObject(VideoAnalysisChannelID));

			return oReq;
		}
		#endregion
	}
}
