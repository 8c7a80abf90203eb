/*
 * Serializable holder for zones, contents and a server timestamp.
 */
using System;

namespace SolneDor.DataAccess
{
    [Serializable()]
    public class DatabaseInfo
    {
        public ZonesArray Zones;
        public ContentsArray Contents;
        public long ServerTimestamp;
    }
}
