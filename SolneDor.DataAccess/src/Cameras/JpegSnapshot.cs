/*
 * Read-only snapshot set once by the constructor: an Error result, a timestamp, a media type as an
 * int and the raw image bytes.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Cameras
{
    public class JpegSnapshot
    {
        public Error Result { get; }
        public long TimeStamp { get; }
        public int MediaType { get; }
        public byte[] Jpegdata { get; }

        public JpegSnapshot(Error result, int MediaType, long timeStamp, byte[] jpegdata)
        {
            Result = result;
            this.MediaType = MediaType;
            this.TimeStamp = timeStamp;
            Jpegdata = jpegdata;
        }
    }
}
