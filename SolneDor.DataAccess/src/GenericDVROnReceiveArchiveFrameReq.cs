/*
 * Carries one archived video frame for a playback session, encoded as a GObject with eight
 * children: source id, session id string, codec, frame type, width, height, frame bytes and
 * timestamp. The layout matches the live frame message with the session id inserted at index 1,
 * which shifts every later index by one.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVROnReceiveArchiveFrameReq : SrpcRequestObject
    {
        public long VideoSourceID;

        public string SessionID;

        public int Codec;

        public int FrameType;

        public int Width;

        public int Height;

        public byte[] FrameData;

        public long Timestamp;

        /// <summary>
        /// Indexes 0 to 7 follow the AddChild order in ToGObject; the int fields are read with
        /// AsInt4 and the id and timestamp longs with AsInt8.
        /// </summary>
        public static GenericDVROnReceiveArchiveFrameReq FromGObject(GObject gobject)
        {
            return new GenericDVROnReceiveArchiveFrameReq
            {
                VideoSourceID = gobject.GetChildAt(0).AsInt8,
                SessionID = gobject.GetChildAt(1).AsString,
                Codec = gobject.GetChildAt(2).AsInt4,
                FrameType = gobject.GetChildAt(3).AsInt4,
                Width = gobject.GetChildAt(4).AsInt4,
                Height = gobject.GetChildAt(5).AsInt4,
                FrameData = gobject.GetChildAt(6).AsByteArray,
                Timestamp = gobject.GetChildAt(7).AsInt8
            };
        }

        /// <summary>
        /// Defaults of -1, an empty session id and an empty byte array mark fields that are not yet
        /// filled.
        /// </summary>
        public GenericDVROnReceiveArchiveFrameReq()
        {
            Name = GenericDVROnReceiveArchiveFrame;
            VideoSourceID = -1L;
            SessionID = "";
            FrameType = -1;
            Codec = -1;
            Width = -1;
            Height = -1;
            FrameData = new byte[0];
            Timestamp = -1L;
        }

        public override string ToString()
        {
            return string.Format("GenericDVROnReceiveArchiveFrameReq ");
        }

        public override GObject ToGObject()
        {
            var req = new GObject(GObject.TYPE.T_DEFAULT, Name);
            req.AddChild(new GObject(VideoSourceID));
            req.AddChild(new GObject(SessionID));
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
