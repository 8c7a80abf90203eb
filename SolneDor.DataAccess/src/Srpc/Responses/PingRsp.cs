/*
 * Ping reply that identifies the responding service by ID, name and entity type and carries a
 * timestamp. Only the long TimeAsLong goes on the wire; the Time property converts it to and from
 * DateTime through TimeConversion.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class PingRsp : SrpcResponseObject {
        public long ID;
        public EntityType EntityType;
        public string ServiceName;
        public DateTime Time {
            get => TimeConversion.LongToDateTime(TimeAsLong);
            set => TimeAsLong = TimeConversion.DateTimeToLong(value);
        }
        public long TimeAsLong;

        public PingRsp() {
            Name = PING;
            // Stamps a new response with the current local time; FromGObject then overwrites it
            // with the received value.
            Time = DateTime.Now;
        }

        public static PingRsp FromGObject(GObject obj) {
            var response = new PingRsp();
            response.ID = obj.GetChildAt(0).AsInt8;
            response.ServiceName = obj.GetChildAt(1).AsString;
            // EntityType is sent as a 64-bit integer and cast back to the enum, matching the long
            // cast in ToGObject.
            response.EntityType = (EntityType)obj.GetChildAt(2).AsInt8;
            response.TimeAsLong = obj.GetChildAt(3).AsInt8;

            return response;
        }

        public override string ToString() {
            return $"PingRsp from {ServiceName}, ID = {ID}, Type = {EntityType}, Time = {Time.ToLongTimeString()}";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(ID));
            gobject.AddChild(new GObject(ServiceName));
            gobject.AddChild(new GObject((long)EntityType));
            gobject.AddChild(new GObject(TimeAsLong));

            return gobject;
        }
    }
}
