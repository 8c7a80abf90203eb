/*
 * Carries a request to remove a named preset for a video source, encoded as a GObject with the
 * long source id at child 0 and the preset name string at child 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRRemovePresetPositionReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;

        public string PresetName
        {
            get;
            set;
        }

        public GenericDVRRemovePresetPositionReq()
        {
            Name = GenericDVRRemovePresetPosition;
        }

        /// <summary>
        /// Reads both children in ToGObject's order. The layout is the same as the add-preset
        /// request, so only the message name tells the two apart.
        /// </summary>
        public static GenericDVRRemovePresetPositionReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0);
            var videoSourceID = child.AsInt8;
            child = obj.GetChildAt(1);
            var presetName = child.AsString;

            return new GenericDVRRemovePresetPositionReq
            {
                VideoSourceEntityID = videoSourceID,
                PresetName = presetName
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRRemovePresetPosition);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(PresetName));
            return request;
        }
    }
}
