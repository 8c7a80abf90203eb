/*
 * Carries an initialisation request for a video server as a GObject with one long child, the
 * server entity id, which FromGObject reads back.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRInitReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRInitReq()
        {
            Name = GenericDVRInit;
        }

        /// <summary>
        /// The id is read from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRInitReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0).AsInt8;

            return new GenericDVRInitReq
            {
                VideoServerEntityID = child
            };
        }

        public override GObject ToGObject()
        {
            // Name and the encoded name come from the same constant.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRInit);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
