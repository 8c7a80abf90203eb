/*
 * Defines an event whose type is always CMCannotCreateDevice, set directly by the parameterless
 * constructor or passed to the base constructor by the other.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public class CMCannotCreateDevice : HeavyweightEvent
    {
        public CMCannotCreateDevice()
        {
            Type = EventType.CMCannotCreateDevice;
        }

        public CMCannotCreateDevice(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.CMCannotCreateDevice, sourceID, causeID, time)
        {
        }

        protected override string GetAppendTextForToString()
        {
            // No extra text is appended when the event is turned into a string.
            return string.Empty;
        }
    }
}
