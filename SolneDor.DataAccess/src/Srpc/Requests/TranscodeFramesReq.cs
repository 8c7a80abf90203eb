/*
 * Sends a batch of media frames to a transcoding channel. ChannelID is child 0, and child 1 is a
 * nested container holding one object per frame, each with media type, attributes, start and end
 * timestamps and the frame bytes, in that order. FromGObject walks the nested children in the same
 * order to rebuild the list.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class TranscodeFramesReq : SrpcRequestObject {
        public long ChannelID;
        /// <summary>
        /// Starts as an empty list, so ToGObject works with no frames and still writes an empty
        /// container at child 1.
        /// </summary>
        public List<TranscodingContentFrame> Frames = new List<TranscodingContentFrame>();

        public TranscodeFramesReq() {
            Name = TRANSCODE_FRAMES;
        }

        public static TranscodeFramesReq FromGObject(GObject obj) {
            TranscodeFramesReq request = new TranscodeFramesReq();
            request.ChannelID = obj.GetChildAt(0).AsInt8;

            // Each child of the container becomes one frame, so an empty container yields an empty
            // Frames list.
            var frameObjects = obj.GetChildAt(1).GetChildren();
            foreach(var frameObject in frameObjects) {
                var frame = new TranscodingContentFrame();
                frame.MediaType = frameObject.GetChildAt(0).AsInt4;
                frame.Attributes = frameObject.GetChildAt(1).AsInt4;
                frame.StartTimestamp = frameObject.GetChildAt(2).AsInt8;
                frame.EndTimestamp = frameObject.GetChildAt(3).AsInt8;
                frame.FrameData = frameObject.GetChildAt(4).AsByteArray;

                request.Frames.Add(frame);
            }

            return request;
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, TRANSCODE_FRAMES);

            gobject.AddChild(new GObject(ChannelID));

            var framesObject = new GObject(GObject.TYPE.OBJECT);
            foreach(var frame in Frames) {
                var frameObject = new GObject(GObject.TYPE.OBJECT);
                frameObject.AddChild(new GObject(frame.MediaType));
                frameObject.AddChild(new GObject(frame.Attributes));
                frameObject.AddChild(new GObject(frame.StartTimestamp));
                frameObject.AddChild(new GObject(frame.EndTimestamp));
                frameObject.AddChild(new GObject(frame.FrameData));
                framesObject.AddChild(frameObject);
            }

            gobject.AddChild(framesObject);

            return gobject;
        }
    }
}
