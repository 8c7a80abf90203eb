/*
 * Carries one live video frame for a video source, encoded as a GObject with seven children in a
 * fixed order: source id, codec, frame type, width, height, frame bytes and timestamp. FromGObject
 * reads the same indexes back, so both methods and this order must change together.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess
{
    public class GenericDVROnNewFrameReq : SrpcRequestObject
    {
        public long VideoSourceID;

        public  int Codec;

        public int FrameType;

        public int Width;

        public int Height;

        public byte[] FrameData;

        public long Timestamp;

        public static GenericDVROnNewFrameReq FromGObject(GObject genericDVROnNewFrameRspObject)
        {
            return new GenericDVROnNewFrameReq
            {
                VideoSourceID = genericDVROnNewFrameRspObject.GetChildAt(0).AsInt8,
                Codec = genericDVROnNewFrameRspObject.GetChildAt(1).AsInt4,
                FrameType = genericDVROnNewFrameRspObject.GetChildAt(2).AsInt4,
                Width = genericDVROnNewFrameRspObject.GetChildAt(3).AsInt4,
                Height = genericDVROnNewFrameRspObject.GetChildAt(4).AsInt4,
                FrameData = genericDVROnNewFrameRspObject.GetChildAt(5).AsByteArray,
                Timestamp = genericDVROnNewFrameRspObject.GetChildAt(6).AsInt8
            };
        }

        /// <summary>
        /// Every field starts at -1 and FrameData at an empty array, so an object built here and
        /// encoded directly carries these markers instead of frame data.
        /// </summary>
        public GenericDVROnNewFrameReq()
        {
            Name = GenericDVROnReceiveNewFrame;
            VideoSourceID = -1L;
            FrameType = -1;
            Codec = -1;
            Width = -1;
            Height = -1;
            FrameData = new byte[0];
            Timestamp = -1L;
        }

        public override string ToString()
        {
            return string.Format("GenericDVROnNewFrameReq ");
        }

        public override GObject ToGObject()
        {
            var req = new GObject(GObject.TYPE.T_DEFAULT, Name);
            req.AddChild(new GObject(VideoSourceID));
            // Codec goes before FrameType in the encoding, the reverse of the order the
            // constructor assigns them: index 1 is the codec and index 2 the frame type.
            req.AddChild(new GObject(Codec));
            req.AddChild(new GObject(FrameType));
            req.AddChild(new GObject(Width));
            req.AddChild(new GObject(Height));
            req.AddChild(new GObject(FrameData));
            req.AddChild(new GObject(Timestamp));
            return req;
        }
    }
}
