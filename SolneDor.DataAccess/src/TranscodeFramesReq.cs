/*
 * Converts a frame transcoding request, made of a channel ID and a list of content frames, to and
 * from a GObject map. ToGObject writes the channel ID as child 0 and a container of per-frame maps
 * as child 1. Each map holds media type, attributes, start timestamp, end timestamp and frame data
 * in that order, and FromGObject reads the same positions back.
 */
#pragma warning disable 0109
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.DataAccess
{
    public class TranscodeFramesReq : SrpcRequestObject
    {
        public long ChannelID;
        /// <summary>
        /// Starts empty, so a request without frames serializes to an empty container.
        /// </summary>
        public List<TranscodingContentFrame> Frames = new List<TranscodingContentFrame>();

        public TranscodeFramesReq()
        {
            Name = TranscodeFrames;
        }

        public static TranscodeFramesReq FromGObject(GObject obj)
        {
            var retVal = new TranscodeFramesReq();
            retVal.ChannelID = obj.GetChildAt(0).AsInt8;
            // Each frame's fields are read by position, so this order must match the AddChild
            // order in ToGObject.
            foreach (GObject childObj1 in obj.GetChildAt(1).GetChildren())
            {
                TranscodingContentFrame content = new TranscodingContentFrame();
                content.MediaType = childObj1.GetChildAt(0).AsInt4;
                content.Attributes = childObj1.GetChildAt(1).AsInt4;
                content.StartTimestamp = childObj1.GetChildAt(2).AsInt8;
                content.EndTimestamp = childObj1.GetChildAt(3).AsInt8;
                content.FrameData = childObj1.GetChildAt(4).AsByteArray;
                retVal.Frames.Add(content);
            }
            return retVal;
        }

        public override GObject ToGObject()
        {
            GObject retVal = new GObject(GObject.TYPE.MAP, TranscodeFrames);
            retVal.AddChild(new GObject(ChannelID));
            // Holds one child per frame; it is added even when Frames is empty, so child 1 always
            // exists when read back.
            GObject customContent = new GObject(GObject.TYPE.MAP);
            foreach (TranscodingContentFrame o in Frames)
            {
                GObject content = new GObject(GObject.TYPE.MAP);
                content.AddChild(new GObject(o.MediaType));
                content.AddChild(new GObject(o.Attributes));
                content.AddChild(new GObject(o.StartTimestamp));
                content.AddChild(new GObject(o.EndTimestamp));
                content.AddChild(new GObject(o.FrameData));
                customContent.AddChild(content);
            }
            retVal.AddChild(customContent);
            return retVal;
        }
    }
}
