/*
 * Carries a request to add a named preset position for a video source, encoded as a GObject with
 * the long source id at child 0 and the preset name string at child 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRAddPresetPositionReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;
        public string PresetName { get; set;}

        public GenericDVRAddPresetPositionReq()
        {
            Name = GenericDVRAddPresetPosition;
        }
        
        /// <summary>
        /// Reads the children by index in the order ToGObject writes them, so the two methods must
        /// change together.
        /// </summary>
        public static GenericDVRAddPresetPositionReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0);
            var videoSourceID = child.AsInt8;
            child =obj.GetChildAt(1);
            var presetName = child.AsString;
            
            return new GenericDVRAddPresetPositionReq
            {
                VideoSourceEntityID = videoSourceID,
                PresetName = presetName
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRAddPresetPosition);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(PresetName));
            return request;
        }
    }
}
