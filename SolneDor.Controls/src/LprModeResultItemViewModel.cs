/*
 * Holds one plate result as a list row: the event itself with its plate text, time, group name and
 * group color, all set once in a constructor and read-only afterwards.
 */
using System;
using System.Windows.Media;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public class LprModeResultItemViewModel
    {
        public Color GroupColor { get; private set; }
        public string Text { get; private set; }
        public string GroupName { get; private set; }
        public DateTime TimeOfOccurence { get; private set; }
        public LPREventData Event { get; private set; }
        

        public LprModeResultItemViewModel(LPREventData eventData, Color groupColor)
        {
            Event = eventData;
            Text = eventData.LP;
            TimeOfOccurence = eventData.Time;
            GroupColor = groupColor;
            GroupName = eventData.GroupName;
        }

        /// <summary>
        /// Replaces the group name taken from the event with the given one, after the first
        /// constructor has set the other values.
        /// </summary>
        public LprModeResultItemViewModel(LPREventData eventData, string groupName, Color groupColor):this(eventData, groupColor)
        {
            this.GroupName = groupName;
        }
    }
}
