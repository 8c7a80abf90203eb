using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Continuous pan, tilt and zoom of a video source, each in thousandths. The children are
    /// VideoSourceEntityID, Pan, Tilt, Zoom, in that order.
    /// </summary>
    public class GenericDVRSendContinuousCommandReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;
        public int Pan;
        public int Tilt;
        public int Zoom;

        public GenericDVRSendContinuousCommandReq()
        {
            Name = GenericDVRSendContinuousCommand;
        }

        public static GenericDVRSendContinuousCommandReq FromGObject(GObject obj)
        {
            return new GenericDVRSendContinuousCommandReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
                Pan = obj.GetChildAt(1).AsInt4,
                Tilt = obj.GetChildAt(2).AsInt4,
                Zoom = obj.GetChildAt(3).AsInt4,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRSendContinuousCommand, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(Pan));
            request.AddChild(new GObject(Tilt));
            request.AddChild(new GObject(Zoom));
            return request;
        }
    }
}
