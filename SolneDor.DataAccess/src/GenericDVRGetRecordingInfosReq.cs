/*
 * Carries a request for recording information about a video source over a span, encoded as a
 * GObject with three long children: the source id, From and To.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetRecordingInfosReq : SrpcRequestObject
    {
        public long VideoSourceEntityID
        {
            get;
            set;
        }

        /// <summary>
        /// From and To pass through unchanged; nothing here checks that From comes before To.
        /// </summary>
        public long From
        {
            get;
            set;
        }

        public long To
        {
            get;
            set;
        }

        public GenericDVRGetRecordingInfosReq() {
            Name = GenericDVRGetRecordingInfos;
        }

        /// <summary>
        /// Reads children 0, 1 and 2 in the order ToGObject adds them. All three are longs, so
        /// reordering one method without the other would swap values without any error.
        /// </summary>
        public static GenericDVRGetRecordingInfosReq FromGObject(GObject obj)
        {
            var child = obj.GetChildAt(0);
            var videoSourceID = child.AsInt8;
            child = obj.GetChildAt(1);
            var fromValue = child.AsInt8;
            child = obj.GetChildAt(2);
            var toValue = child.AsInt8;

            return new GenericDVRGetRecordingInfosReq
            {
                VideoSourceEntityID = videoSourceID,
                From = fromValue,
                To = toValue
            };
        }

        public override GObject ToGObject()
        {
            var request = new GObject(GObject.TYPE.T_DEFAULT, GenericDVRGetRecordingInfos);
            request.AddChild(new GObject(VideoSourceEntityID));
            request.AddChild(new GObject(From));
            request.AddChild(new GObject(To));
            return request;
        }
    }
}
