/*
 * Carries a request for the video source definition of a video server as a GObject with one long
 * child, the server entity id.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetVideoSourceDefinitionReq : SrpcRequestObject
    {
        public long VideoServerEntityID;

        public GenericDVRGetVideoSourceDefinitionReq()
        {
            Name = GenericDVRGetVideoSourceDefinition;
        }

        /// <summary>
        /// The id is read from child 0, where ToGObject writes it.
        /// </summary>
        public static GenericDVRGetVideoSourceDefinitionReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0).AsInt8;

            return new GenericDVRGetVideoSourceDefinitionReq()
            {
                VideoServerEntityID = child
            };
        }

        public override GObject ToGObject()
        {
            // Uses the same constant the constructor assigns to Name, so an object decoded by
            // FromGObject gets the same name from its constructor.
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRGetVideoSourceDefinition);
            request.AddChild(new GObject(VideoServerEntityID));
            return request;
        }
    }
}
