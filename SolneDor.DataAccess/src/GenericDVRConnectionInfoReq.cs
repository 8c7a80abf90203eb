/*
 * Carries a connection-information request for a video server, encoded as a GObject with one long
 * child, the server entity id.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRConnectionInfoReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRConnectionInfoReq()
        {
            Name = GenericDVRGetConnectionInfo;
        }

        /// <summary>
        /// Reads the value from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRConnectionInfoReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0).AsInt8;

            return new GenericDVRConnectionInfoReq
            {
                VideoServerEntityID = child
            };
        }

        public override GObject ToGObject()
        {
            // Takes the message name from the same constant the constructor stores in Name, so the
            // two always agree.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRGetConnectionInfo);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
