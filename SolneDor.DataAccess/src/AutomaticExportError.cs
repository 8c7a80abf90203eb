/*
 * Describes one failed automatic export. Start and day are stored as long values, and the DateTime
 * properties convert them through TimeConversion on every get and set, so both views always show
 * the same stored number.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class AutomaticExportError
    {
        public Guid InstallationID { get; set; }
        public long DeviceManagerID { get; set; }
        public long MediaSourceID { get; set; }
        public string Name { get; set; }
        public long ExportStart { get; set; }

        public DateTime ExportStartDateTime
        {
            get { return SolneDor.Base.TimeConversion.LongToDateTime(ExportStart); }
            set { ExportStart = SolneDor.Base.TimeConversion.DateTimeToLong(value); }
        }
        public string ExportPath { get; set; }
        public long ExportDay { get; set; }
        public DateTime ExportDayDateTime
        {
            get { return SolneDor.Base.TimeConversion.LongToDateTime(ExportDay); }
            set { ExportDay = SolneDor.Base.TimeConversion.DateTimeToLong(value); }
        }
        public string Details { get; set; }
        public bool IsSelected { get; set; }
    }
}
