/*
 * Carries the stream settings for a transcoding channel: camera entity, frame rate, video height,
 * quality, codec and bandwidth limit. ToGObject appends seven children in a fixed order, and
 * FromGObject reads them back by the same indexes, so adding or reordering a field means changing
 * both methods together.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class SetTranscodingStreamParameterReq : SrpcRequestObject {
        public long ChannelID;
        public long CameraEntityID;
        public long Framerate;
        public int VideoHeight;
        public int Quality;
        public int MediaCodec;
        public long MaxBandwidth;

        public SetTranscodingStreamParameterReq() {
            Name = SET_TRANSCODING_STREAM_PARAMETER;
        }

        public static SetTranscodingStreamParameterReq FromGObject(GObject obj) {
            var request = new SetTranscodingStreamParameterReq();
            request.ChannelID = obj.GetChildAt(0).AsInt8;
            request.CameraEntityID = obj.GetChildAt(1).AsInt8;
            request.Framerate = obj.GetChildAt(2).AsInt8;
            // Children 3 to 5 are read with AsInt4 because they were written from int fields; the
            // other four use AsInt8 to match the long fields.
            request.VideoHeight = obj.GetChildAt(3).AsInt4;
            request.Quality = obj.GetChildAt(4).AsInt4;
            request.MediaCodec = obj.GetChildAt(5).AsInt4;
            request.MaxBandwidth = obj.GetChildAt(6).AsInt8;

            return request;
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, SET_TRANSCODING_STREAM_PARAMETER);

            gobject.AddChild(new GObject(ChannelID));
            gobject.AddChild(new GObject(CameraEntityID));
            gobject.AddChild(new GObject(Framerate));
            gobject.AddChild(new GObject(VideoHeight));
            gobject.AddChild(new GObject(Quality));
            gobject.AddChild(new GObject(MediaCodec));
            gobject.AddChild(new GObject(MaxBandwidth));

            return gobject;
        }
    }
}
