/*
 * Serializable description of one storage zone: its path, startup and writable flags, quota and
 * used space.
 */
using System;

namespace SolneDor.DataAccess
{
    [Serializable]
    public class MdbZone
    {
        public string ZonePath;
        public bool IsStartup;
        public bool IsWritable;
        public long Quota;
        public long UsedSpace;
    }
}
