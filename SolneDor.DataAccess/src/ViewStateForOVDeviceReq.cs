/*
 * Converts a view-state request for one video analysis channel to and from a GObject map whose
 * only child, at index 0, is the channel ID.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class ViewStateForOVDeviceReq : SrpcRequestObject
    {
        public long VideoAnalysisChannelID;

        public ViewStateForOVDeviceReq()
        {
            Name = ViewStateForOVDevice;
        }

        /// <summary>
        /// Reads the channel ID from child 0 as a 64-bit value, where ToGObject writes it.
        /// </summary>
        public static ViewStateForOVDeviceReq FromGObject(GObject obj)
        {
            return new ViewStateForOVDeviceReq()
            {
                VideoAnalysisChannelID = obj.GetChildAt(0).AsInt8,
            };
        }

        public override GObject ToGObject()
        {
            GObject retVal = new GObject(GObject.TYPE.MAP, ViewStateForOVDevice);
            retVal.AddChild(new GObject(VideoAnalysisChannelID));
            return retVal;
        }
    }
}
