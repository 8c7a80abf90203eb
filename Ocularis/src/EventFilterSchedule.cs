using System;

namespace Ocularis
{
    /// <summary>
    /// Stores the information about a rule filter schedule.
    /// </summary>
    public class EventFilterSchedule
    {
        /// <summary>
        /// Types on how to handle incoming events
        /// </summary>
        public enum enumHandlingMethod
        {
            /// <summary>
            /// Discard events ( do not take any action ) and log to database
            /// </summary>
            DISCARD = 0,
            /// <summary>
            /// Automatically perform default action and log to database
            /// </summary>
            AUTO_HANDLE = 1
        }

        /// <summary>
        /// The ID of the Item. Set by create item
        /// </summary>
        public int ID;

        /// <summary>
        /// The name of this item
        /// </summary>
        public string Name;

        /// <summary>
        /// The comment of this item.
        /// </summary>
        public string Comment;

        /// <summary>
        /// The Rule ID for which this rule schedule is valid
        /// </summary>
        public EventNode[] Rules;

        /// <summary>
        /// Schedule start time
        /// </summary>
        public DateTimeOffset StartTime;

        /// <summary>
        /// Stop time of the schedule
        /// </summary>
        public DateTimeOffset EndTime;

        /// <summary>
        /// Method to handle the item. Either 'DISCARD' or Auto Handle ( execute default action )
        /// </summary>
        public enumHandlingMethod Method;

        /// <summary>
        /// Creating user name
        /// </summary>
        public string CreatingUser;

        /// <summary>
        /// Creation host
        /// </summary>
        public string CreationHost;

        /// <summary>
        /// Creation time
        /// </summary>
        public DateTimeOffset CreationTime;

        /// <summary>
        /// GUI lists show the schedule by Name only; Rules, times and Method are not part of the
        /// text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
