/*
 * Carries recording information for a video source as one opaque byte array, encoded as a GObject
 * whose only child is that array.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetRecordingInfosRsp : SrpcResponseObject
    {
        public byte[] Ranges
        {
            get;
            set;
        }

        public static GenericDVRGetRecordingInfosRsp FromGObject(GObject obj)
        {
            return new GenericDVRGetRecordingInfosRsp
            {
                Ranges = obj.GetChildAt(0).AsByteArray
            };
        }

        public GenericDVRGetRecordingInfosRsp()
        {
            Name = GenericDVRGetRecordingInfos;
            // Left null rather than set to an empty array.
            Ranges = null;
        }

        public GenericDVRGetRecordingInfosRsp(byte[] rangeBlob)
        {
            Name = GenericDVRGetRecordingInfos;
            Ranges = rangeBlob;
        }

        public override string ToString()
        {
            // Counts Ranges.Length, which is the number of bytes, or 0 when Ranges is null, and
            // appends " ranges". For example, 12 bytes gives "GenericDVRGetRecordingInfosRsp with
            // 12 ranges ".
            return string.Format("GenericDVRGetRecordingInfosRsp with {0} ", (Ranges == null ? 0 : Ranges.Length) + " ranges");
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(Ranges));
            return rsp;
        }
    }

}
