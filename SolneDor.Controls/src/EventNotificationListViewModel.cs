/*
 * Wraps a list of event notification details in view models sorted by event type group and then by
 * text, and passes any child's change on to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class EventNotificationListViewModel : AbstractListViewModel<EventNotificationViewModel>
    {
        private System.Action OnChangeCallback;

        public EventNotificationListViewModel(Guid installationID, List<EventNotificationDetail> eventnotificationdetails, System.Action onChange)
        {
            List<EventNotificationViewModel> tempElements = new List<EventNotificationViewModel>();

            foreach (EventNotificationDetail eventnotification in eventnotificationdetails)
            {
                // Each child gets this list's OnChange, which relays to the callback; the callback
                // is set only after sorting, so a change raised during construction is not
                // relayed.
                tempElements.Add(new EventNotificationViewModel(installationID, eventnotification, OnChange));
            }

            tempElements.Sort((EventNotificationViewModel entry1, EventNotificationViewModel entry2) => Compare(entry1, entry2));

            Elements.AddRange(tempElements);

            this.OnChangeCallback = onChange;
        }


        /// <summary>
        /// Groups by EventType / 100 before text: 305 and 310 both fall in group 3 and are ordered
        /// by String.Compare of Text, while 205 sorts before 310 because 2 − 3 is negative.
        /// </summary>
        private int Compare(EventNotificationViewModel entry1, EventNotificationViewModel entry2)
        {
            int entryTypeResult = (int)(entry1.EventType / 100) - (int)(entry2.EventType / 100);
            int stringresult = String.Compare(entry1.Text, entry2.Text);

            if (entryTypeResult == 0)
            {
                return stringresult;
            }
            return entryTypeResult;
        }

        protected override void OnChange()
        {
            if (this.OnChangeCallback != null)
            {
                this.OnChangeCallback();
            }
        }
    }
}
