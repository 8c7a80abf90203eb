using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Shuts the plug-in of a video server down. The children are the id, in that order.
    /// </summary>
    public class GenericDVRShutdownReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRShutdownReq()
        {
            Name = GenericDVRShutdown;
        }

        public static GenericDVRShutdownReq FromGObject(GObject obj)
        {
            return new GenericDVRShutdownReq
            {
                VideoServerEntityID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRShutdown, false);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
