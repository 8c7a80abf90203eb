using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// The system events that users hid from their notification list, by installation and user; kept in
    /// client.hiddensystemevents.xml.
    /// </summary>
    public class HiddenSystemEvents
    {
        public List<HiddenUserSystemEventsForInstallation> HiddenEventsForInstallations { get; set; } = new List<HiddenUserSystemEventsForInstallation>();

        public bool IsSystemEventHidden(Guid installationID, long userID, long eventID)
        {
            return HiddenEventsForInstallations.Where(installation => installation.InstallationID == installationID)
                .SelectMany(installation => installation.HiddenEvents).Where(user => user.UserID == userID)
                .Any(user => user.HiddenEvents.Any(hidden => hidden.EventID == eventID));
        }

        /// <summary>
        /// Forgets the hidden events older than the given time.
        /// </summary>
        public void RemoveOldHidddenSystemEvents(DateTime oldestToKeep)
        {
            foreach (var user in HiddenEventsForInstallations.SelectMany(installation => installation.HiddenEvents))
            {
                user.HiddenEvents.RemoveAll(hidden => hidden.DateAndTime < oldestToKeep);
            }
        }
    }

    public class HiddenUserSystemEventsForInstallation
    {
        public Guid InstallationID { get; set; }

        public List<HiddenSystemEventsForUser> HiddenEvents { get; set; } = new List<HiddenSystemEventsForUser>();
    }

    public class HiddenSystemEventsForUser
    {
        public long UserID { get; set; }

        public List<HiddenSystemEvent> HiddenEvents { get; set; } = new List<HiddenSystemEvent>();
    }

    public class HiddenSystemEvent
    {
        public long EventID { get; set; }

        public Guid InstallationID { get; set; }

        public DateTime DateAndTime { get; set; }
    }
}
