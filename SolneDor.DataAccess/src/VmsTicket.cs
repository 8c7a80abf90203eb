/*
 * Holds an ID range. The default constructor makes it empty, with StartId and MaxId at -1 and
 * Range 0. Otherwise MaxId is StartId plus Range, so 100 and 10 give 110.
 */
namespace SolneDor.DataAccess
{
    using System;

    public class VmsTicket
    {
        public long StartId;
        public long MaxId;
        public long Range;

        public VmsTicket()
        {
            StartId = -1;
            MaxId = -1;
            Range = 0;
        }

        public VmsTicket(long startId, long range)
        {
            StartId = startId;
            MaxId = startId + range;
            Range = range;
        }
    }
}
