/*
 * Carries a request for the input states of a video server as a GObject with one long child, the
 * server entity id.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetInputStatesReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRGetInputStatesReq()
        {
            Name = GenericDVRGetInputStates;
        }

        /// <summary>
        /// The id is read from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRGetInputStatesReq FromGObject(GObject obj)
        {
            return new GenericDVRGetInputStatesReq
            {
                VideoServerEntityID = obj.GetChildAt(0).AsInt8
            };
        }

        public override GObject ToGObject()
        {
            // Takes the encoded name from the same constant as Name, keeping the two consistent.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRGetInputStates);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
