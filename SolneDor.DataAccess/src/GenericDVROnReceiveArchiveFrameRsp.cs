/*
 * Acknowledges an archived frame with a GObject that carries only the message name and no
 * children; the class derives from the request base class.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess
{
    public class GenericDVROnReceiveArchiveFrameRsp : SrpcRequestObject
    {
        public static GenericDVROnReceiveArchiveFrameRsp FromGObject(GObject gobject)
        {
            // The argument is not read, since the message has no fields.
            return new GenericDVROnReceiveArchiveFrameRsp();
        }

        public GenericDVROnReceiveArchiveFrameRsp()
        {
            Name = GenericDVROnReceiveArchiveFrame;
        }

        public override string ToString()
        {
            return string.Format("GenericDVROnReceiveArchiveFrameRsp");
        }

        public override GObject ToGObject()
        {
            return new GObject(GObject.TYPE.T_DEFAULT, Name);
        }
    }

}
