namespace SolneDor.VersatileApplicationBase.Properties
{
    /// <summary>
    /// The texts of the AV export module's notifications (events 910 failed, 911 delayed, 912 severely delayed):
    /// {0} the job file, {1} the camera id, {2} the camera name, {3} the alarm id, {4} the alarm name, {5} the reason.
    /// </summary>
    internal static class Resources
    {
        internal static string Notification_910_Subject => "AV export failed";

        internal static string Notification_910_Msg =>
            "The AV export of job {0} (camera {1} {2}, alarm {3} {4}) failed: {5}.";

        internal static string Notification_911_Subject => "AV export delayed";

        internal static string Notification_911_Msg =>
            "The AV export of job {0} (camera {1} {2}, alarm {3} {4}) is delayed.";

        internal static string Notification_912_Subject => "AV export severely delayed";

        internal static string Notification_912_Msg =>
            "The AV export of job {0} (camera {1} {2}, alarm {3} {4}) is severely delayed.";
    }
}
