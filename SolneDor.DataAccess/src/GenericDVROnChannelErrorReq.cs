/*
 * Carries an error report for one video source channel as a GObject with the long source id at
 * child 0 and the int error code at child 1.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess
{
    public class GenericDVROnChannelErrorReq : SrpcRequestObject
    {
        public long VideoSourceID;

        public int ErrorCode;

        public static GenericDVROnChannelErrorReq FromGObject(GObject genericDVROnChannelErrorReqObject)
        {
            return new GenericDVROnChannelErrorReq
            {
                VideoSourceID = genericDVROnChannelErrorReqObject.GetChildAt(0).AsInt8,
                ErrorCode = genericDVROnChannelErrorReqObject.GetChildAt(1).AsInt4
            };
        }

        /// <summary>
        /// Both fields start at -1, marking them unset until a caller or FromGObject assigns them.
        /// </summary>
        public GenericDVROnChannelErrorReq()
        {
            Name = GenericDVROnChannelError;
            VideoSourceID = -1L;
            ErrorCode = -1;
        }

        public override string ToString()
        {
            // Returns fixed text without the source id or error code.
            return string.Format("GenericDVROnChannelErrorReq ");
        }

        public override GObject ToGObject()
        {
            var req = new GObject(GObject.TYPE.T_DEFAULT, Name);
            req.AddChild(new GObject(VideoSourceID));
            req.AddChild(new GObject(ErrorCode));
            return req;
        }
    }
}
