/*
 * Turns decompressed events data into user comments. The data is UTF-8 text with one event per
 * line and six comma-separated fields. Each line becomes a VMS event, which the heavyweight event
 * factory converts, and only the results that are user comments are kept.
 */
using System.Collections.Generic;
using System.Text;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.ViewerCore
{
    internal class UserCommentParser
    {
        internal IEnumerable<UserComment> CreateEvents(byte[] rawData)
        {
            var encoding = new UTF8Encoding();
            string rawString = encoding.GetString(rawData);

            // Lines without exactly six fields, blank lines included, are skipped. The method is
            // lazy, so parsing runs only as the result is enumerated.
            foreach (string line in rawString.Split('\n'))
            {
                HeavyweightEvent ev = CreateEvent(line);
                if (ev is UserComment comment)
                {
                    yield return comment;
                }
            }
        }

        private HeavyweightEvent CreateEvent(string line)
        {
            string[] splitLine = line.Split(',');
            if (splitLine.Length != 6)
            {
                return null;
            }

            // Field order is event ID, event type, source ID, cause ID, time, then Base64
            // configuration; a malformed number or Base64 field throws FormatException and ends
            // the enumeration.
            var vmsEvent = new VMSEvent
            {
                EventID = long.Parse(splitLine[0]),
                Type = (Base.EventType)long.Parse(splitLine[1]),
                SourceID = long.Parse(splitLine[2]),
                CauseID = long.Parse(splitLine[3]),
                TimeAsLong = long.Parse(splitLine[4]),
                Configuration = System.Convert.FromBase64String(splitLine[5])
            };

            return HeavyweightEventFactory.CreateFromVmsEvent(vmsEvent);
        }
    }
}
