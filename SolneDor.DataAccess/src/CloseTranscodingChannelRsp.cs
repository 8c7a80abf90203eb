/*
 * Carries the reply to closing a transcoding channel as a GObject named after the message, with
 * one int child holding the error code. FromGObject reads that code from index 0.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class CloseTranscodingChannelRsp : SrpcResponseObject
    {
        public static CloseTranscodingChannelRsp FromGObject(GObject obj)
        {
            return new CloseTranscodingChannelRsp()
            {
                ErrorCode = obj.GetChildAt(0).AsInt4
            };
        }

        /// <summary>
        /// Stays -1 until a caller or FromGObject sets it.
        /// </summary>
        public int ErrorCode = -1;
        
        public CloseTranscodingChannelRsp()
        {
            Name = CloseTranscodingChannel;
        }

        public override string ToString()
        {
            return $"{nameof(CloseTranscodingChannelRsp)} [{Name}]";
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(ErrorCode));
            return rsp;
        }
    }
}
