/*
 * Returns transcoded frames for a channel together with an error code. The layout mirrors
 * TranscodeFramesReq, except that child 0 is the 4-byte ErrorCode instead of the channel ID; child
 * 1 is a container with one five-field object per frame.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
	public class TranscodeFramesRsp : SrpcResponseObject {
		public int ErrorCode = -1;
		public List<TranscodingContentFrame> Frames = new List<TranscodingContentFrame>();

		public TranscodeFramesRsp() {
			Name = TRANSCODE_FRAMES;
		}

		public static TranscodeFramesRsp FromGObject(GObject obj) {
			var response = new TranscodeFramesRsp();
			response.ErrorCode = obj.GetChildAt(0).AsInt4;

			// Frames are read in container order. MediaType and Attributes are 4-byte values, the
			// timestamps are 8-byte values and FrameData is bytes, matching what ToGObject writes.
			var frameObjects = obj.GetChildAt(1).GetChildren();
			foreach (var frameObject in frameObjects) {
				var frame = new TranscodingContentFrame();
				frame.MediaType = frameObject.GetChildAt(0).AsInt4;
				frame.Attributes = frameObject.GetChildAt(1).AsInt4;
				frame.StartTimestamp = frameObject.GetChildAt(2).AsInt8;
				frame.EndTimestamp = frameObject.GetChildAt(3).AsInt8;
				frame.FrameData = frameObject.GetChildAt(4).AsByteArray;

				response.Frames.Add(frame);
			}

			return response;
		}

		public override string ToString() {
			return "TranscodeFramesRsp [" + Name + "]";
		}

		public override GObject ToGObject() {
			var gobject = new GObject(GObject.TYPE.OBJECT, Name);

			gobject.AddChild(new GObject(ErrorCode));

			// The container is added even when Frames is empty, so a GObject produced here always
			// has a child 1.
			var framesObject = new GObject(GObject.TYPE.OBJECT);
			foreach (var frame in Frames) {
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
