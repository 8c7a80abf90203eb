/*
 * Answers a ping with a time value stored as a long, which the Time property converts to and from
 * DateTime through TimeConversion; only the long is encoded, as child 0.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRPingRsp : SrpcResponseObject
    {
        public long TimeAsLong;

        public GenericDVRPingRsp()
        {
            Name = GenericDVRPing;
            // Stamps the current time; when FromGObject builds the object, its initializer runs
            // afterwards and overwrites TimeAsLong with the decoded value.
            Time = DateTime.Now;
        }

        public DateTime Time
        {
            get
            {
                return TimeConversion.LongToDateTime(TimeAsLong);
            }
            set
            {
                TimeAsLong = TimeConversion.DateTimeToLong(value);
            }
        }

        public static GenericDVRPingRsp FromGObject(GObject obj)
        {
            var resObject = obj.GetChildAt(0);

            return new GenericDVRPingRsp
            {
               TimeAsLong = resObject.AsInt8
            };
        }

        public override string ToString()
        {
            // Converts back through Time, so the text shows only the time of day.
            return string.Format("GenericPingRsp from {0}", Time.ToLongTimeString());
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(TimeAsLong));
            return rsp;
        }
    }
}
