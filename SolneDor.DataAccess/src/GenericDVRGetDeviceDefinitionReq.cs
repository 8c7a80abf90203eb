/*
 * Carries a request for a video server's device definition as a GObject with one long child, the
 * server entity id, which FromGObject reads back.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetDeviceDefinitionReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRGetDeviceDefinitionReq()
        {
            Name = GenericDVRGetDeviceDefinition;
        }

        /// <summary>
        /// Reads the id from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRGetDeviceDefinitionReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0).AsInt8;

            return new GenericDVRGetDeviceDefinitionReq()
            {
                VideoServerEntityID = child
            };
        }

        public override GObject ToGObject()
        {
            // Uses the same constant the constructor puts into Name, so the encoded name and Name
            // agree.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRGetDeviceDefinition);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
