/*
 * Immutable record of one write-protected time range of a media source. It keeps the raw Start and
 * Stop values and converts them to DateTime through TimeConversion on every read.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    public class WriteProtection
    {
        public Guid InstallationID { get; }
        public Int64 ID { get; }
        public string Name { get; }
        public Int64 Start { get; }

        public DateTime StartDateTime => TimeConversion.LongToDateTime(Start);

        public Int64 Stop { get; }
        public DateTime StopDateTime => TimeConversion.LongToDateTime(Stop);

        public WriteProtection(Guid installationID, Int64 id, string name, Int64 start, Int64 stop)
        {
            InstallationID = installationID;
            ID = id;
            Name = name;
            Start = start;
            Stop = stop;
        }
    }

}
