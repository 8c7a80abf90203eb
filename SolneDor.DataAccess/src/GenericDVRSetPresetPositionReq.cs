using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Moves a video source to a named preset position. The children are VideoSourceEntityID,
    /// PresetName, in that order.
    /// </summary>
    public class GenericDVRSetPresetPositionReq : SrpcRequestObject
    {
        public long VideoSourceEntityID;
        public string PresetName;

        public GenericDVRSetPresetPositionReq()
        {
            Name = GenericDVRSetPresetPosition;
        }

        public static GenericDVRSetPresetPositionReq FromGObject(GObject obj)
        {
            return new GenericDVRSetPresetPositionReq
            {
                VideoSourceEntityID = obj.GetChildAt(0).AsInt8,
                PresetName = obj.GetChildAt(1).AsString,
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRSetPresetPosition, false);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(PresetName));
            return request;
        }
    }
}
