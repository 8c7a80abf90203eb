/*
 * Carries the reply to a transcoding-channel allocation and converts between its fields and a
 * GObject with two children: the int error code at index 0 and the long channel id at index 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class AllocateTranscodingChannelRsp : SrpcResponseObject
    {
        public static AllocateTranscodingChannelRsp FromGObject(GObject obj)
        {
            return new AllocateTranscodingChannelRsp()
            {
                ErrorCode = obj.GetChildAt(0).AsInt4,
                AllocatedChannelID = obj.GetChildAt(1).AsInt8
            };
        }

        /// <summary>
        /// Both fields stay -1 until FromGObject or a caller sets them.
        /// </summary>
        public int ErrorCode = -1;
        public long AllocatedChannelID = -1;

        public AllocateTranscodingChannelRsp()
        {
            Name = AllocateTranscodingChannel;
        }

        public override string ToString()
        {
            return $"{nameof(AllocateTranscodingChannelRsp)} [{Name}]";
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(ErrorCode));
            rsp.AddChild(new GObject(AllocatedChannelID));
            return rsp;
        }
    }
}
