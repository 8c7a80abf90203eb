/*
 * Represents one VMS event and converts it to and from a flat byte layout carried in a GObject.
 * The layout is five 8-byte integers (event ID, type, source ID, cause ID and time) followed by
 * the configuration bytes. FromGObject and ToGObject use ByteArraySerializer to read and write
 * these fields in the same order.
 */
namespace SolneDor.DataAccess
{
    using SolneDor.Base;
    using System;

    public class VMSEvent
	{
		public long EventID;

		public EventType Type;

		public long SourceID;

		public long CauseID;

		public long TimeAsLong;

		public byte[] Configuration;

        /// <summary>
        /// Type and time start at -1 as unset markers. The cast to EventType accepts -1 even when
        /// the enum defines no such member.
        /// </summary>
        public VMSEvent()
		{
            Type = (EventType) (-1L);
			TimeAsLong = -1L;
		}

        /// <summary>
        /// Accepts either a byte-array GObject or one whose first child is the byte array. Each
        /// read moves index forward by 8, so after the header index is 40 and every remaining byte
        /// becomes Configuration. For example, a 52-byte buffer gives 12 configuration bytes.
        /// </summary>
        public static VMSEvent FromGObject(GObject gobject)
        {
            VMSEvent vMSEvent = new VMSEvent();
            byte[] buffer;
            if (gobject.IsByteArray)
            {
                buffer = gobject.AsByteArray;
            }
            else
            {
                buffer = gobject.GetChildAt(0).AsByteArray;
            }
            int index = 0;
            vMSEvent.EventID = ByteArraySerializer.ReadIntX(buffer, 8, ref index);
            vMSEvent.Type = (EventType) Enum.ToObject(typeof(EventType), ByteArraySerializer.ReadIntX(buffer, 8, ref index));
            vMSEvent.SourceID = ByteArraySerializer.ReadIntX(buffer, 8, ref index);
            vMSEvent.CauseID = ByteArraySerializer.ReadIntX(buffer, 8, ref index);
            vMSEvent.TimeAsLong = ByteArraySerializer.ReadIntX(buffer, 8, ref index);
            vMSEvent.Configuration = new byte[buffer.Length - index];
            Array.Copy(buffer, index, vMSEvent.Configuration, 0, vMSEvent.Configuration.Length);
            return vMSEvent;
        }

        /// <summary>
        /// Packs the event into a byte-array GObject named Announce. A null Configuration is
        /// written as no trailing bytes, so the event is only the 40-byte header.
        /// </summary>
        public static GObject ToGObject(VMSEvent evt)
        {
            GObject gObject = new GObject(GObject.TYPE.BYTEARRAY, "Announce");
            byte[] configuration;
            if (evt.Configuration != null)
            {
                configuration = evt.Configuration;
            }
            else
            {
                configuration = new byte[0];
            }
            // The buffer is the 40 header bytes plus the configuration length, for example 40 + 12
            // = 52.
            byte[] destinationArray = new byte[40 + configuration.Length];
            int destIdx = 0;
            ByteArraySerializer.PutIntX(evt.EventID, destinationArray, 8, ref destIdx);
            ByteArraySerializer.PutIntX((long)evt.Type, destinationArray, 8, ref destIdx);
            ByteArraySerializer.PutIntX(evt.SourceID, destinationArray, 8, ref destIdx);
            ByteArraySerializer.PutIntX(evt.CauseID, destinationArray, 8, ref destIdx);
            ByteArraySerializer.PutIntX(evt.TimeAsLong, destinationArray, 8, ref destIdx);
            Array.Copy(configuration, 0, destinationArray, destIdx, configuration.Length);
            gObject.AsByteArray = destinationArray;
            return gObject;
        }
	}
}
