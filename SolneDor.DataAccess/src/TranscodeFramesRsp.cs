/*
 * Carries the result of a frame transcoding request, an error code and the transcoded frames, and
 * converts it to and from a GObject map. The frame layout is the same as in the request: child 0
 * is the code, and child 1 holds one map per frame with media type, attributes, start timestamp,
 * end timestamp and data.
 */
#pragma warning disable 0109
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.DataAccess
{
    public class TranscodeFramesRsp : SrpcResponseObject
    {
        /// <summary>
        /// Stays -1 until it is set or read from a GObject.
        /// </summary>
        public int ErrorCode = -1;
        public List<TranscodingContentFrame> Frames = new List<TranscodingContentFrame>();

        public static TranscodeFramesRsp FromGObject(GObject obj)
        {
            var retVal = new TranscodeFramesRsp();
            retVal.ErrorCode = obj.GetChildAt(0).AsInt4;
            // Frames are appended in the order they appear, and their five fields are read from
            // the positions ToGObject writes.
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

        public TranscodeFramesRsp()
        {
            Name = TranscodeFrames;
        }

        public override string ToString() { return string.Format("TranscodeFramesRsp [{0}]", Name, ErrorCode); }

        public override GObject ToGObject()
        {
            // Uses the Name set in the constructor, so the map is named after the request.
            GObject retVal = new GObject(GObject.TYPE.MAP, Name);
            retVal.AddChild(new GObject(ErrorCode));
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
