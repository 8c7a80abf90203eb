using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Events
{
    /// <summary>
    /// Groups a list of events for the grouped view of the event grids (report results, merged alarm and system event
    /// list): events of the same installation, source and type form one group; its newest event is the row, the others
    /// are that row's Children, newest first. The rows keep the order in which their first event came in the list.
    /// </summary>
    public class EventGrouper
    {
        public static EventGrouper DefaultEventGrouper { get; } = new EventGrouper();

        /// <summary>
        /// The group rows. The events' Children are filled anew on every call, so a list may be grouped again after
        /// it changed.
        /// </summary>
        public IEnumerable<IEventViewModel> Group(IEnumerable<IEventViewModel> events)
        {
            var groups = new Dictionary<Tuple<Guid, long, EventType>, List<IEventViewModel>>();
            var order = new List<List<IEventViewModel>>();
            foreach (IEventViewModel item in events ?? Enumerable.Empty<IEventViewModel>())
            {
                if (item == null)
                {
                    continue;
                }
                item.Children?.Clear();
                var key = Tuple.Create(item.InstallationID, item.SourceID, item.EventType);
                if (!groups.TryGetValue(key, out List<IEventViewModel> group))
                {
                    group = new List<IEventViewModel>();
                    groups.Add(key, group);
                    order.Add(group);
                }
                group.Add(item);
            }

            var rows = new List<IEventViewModel>();
            foreach (List<IEventViewModel> group in order)
            {
                // Stable: of events at the same time the earlier one in the list stays first.
                List<IEventViewModel> newestFirst = group.OrderByDescending(e => e.Time).ToList();
                IEventViewModel row = newestFirst[0];
                row.Children?.AddRange(newestFirst.Skip(1));
                rows.Add(row);
            }
            return rows;
        }
    }
}
