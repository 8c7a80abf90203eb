using System;

namespace OcularisSharedTools
{
    /// <summary>
    /// A timeline hour ID counts whole hours since 1970-01-01 00:00 UTC.
    /// </summary>
    public static class HourIDConversion
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long HourIDToFileTime(long hourID)
        {
            return Epoch.AddHours(hourID).ToFileTimeUtc();
        }
    }
}
