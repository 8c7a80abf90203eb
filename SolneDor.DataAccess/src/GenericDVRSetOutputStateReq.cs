using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Sets the state of an output of a video server. The children are VideoServerEntityID,
    /// OutputNumber, IOState, in that order.
    /// </summary>
    public class GenericDVRSetOutputStateReq : SrpcRequestObject
    {
        public long VideoServerEntityID;
        public int OutputNumber;
        public int IOState;

        public GenericDVRSetOutputStateReq()
        {
            Name = GenericDVRSetOutputState;
        }

        public static GenericDVRSetOutputStateReq FromGObject(GObject obj)
        {
            return new GenericDVRSetOutputStateReq
            {
                VideoServerEntityID = obj.GetChildAt(0).AsInt8,
                OutputNumber = obj.GetChildAt(1).AsInt4,
                IOState = obj.GetChildAt(2).AsInt4,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRSetOutputState, false);
            request.AddChild(new GObject(VideoServerEntityID));
            request.AddChild(new GObject(OutputNumber));
            request.AddChild(new GObject(IOState));
            return request;
        }
    }
}
