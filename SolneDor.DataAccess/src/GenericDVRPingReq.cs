/*
 * Carries a ping for a video server as a GObject with one long child, the server entity id, which
 * FromGObject reads back.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRPingReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRPingReq()
        {
            Name = GenericDVRPing;
        }

        /// <summary>
        /// The id is read from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRPingReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0).AsInt8;

            return new GenericDVRPingReq
            {
                VideoServerEntityID = child
            };
        }

        public override GObject ToGObject()
        {
            // The encoded name and Name come from the same constant.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRPing);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
