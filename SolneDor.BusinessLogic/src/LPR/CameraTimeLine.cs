/*
 * Works out, for one camera, which entities are linked to it over time, as a list of back-to-back
 * time ranges. ParseEvents copies and sorts the events and hands them to ParseSortedEvents.
 * ParseSortedEvents rebuilds the ranges from scratch, starting a new range at each event that adds
 * or drops an entity from the camera. GetTimeRanges then cuts copies of those ranges to a
 * requested window. Parsing must run before querying, since the list starts empty.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.LPR
{
    public class CameraTimeLine : AbstractTimeLine
    {
        /// <summary>
        /// Kept in time order with no gaps; each range has the set of entity IDs linked to this
        /// camera during it.
        /// </summary>
        private List<TimeRangeWithEntityIDs> _ranges;

        public CameraTimeLine( long entityID ) : base( entityID )
        {
            _ranges = new List<TimeRangeWithEntityIDs>();
        }

        override public void ParseEvents( IList<ChangeEvent> events )
        {
            // Sorts a copy, so the caller's list is left as it was; the order comes from the
            // default comparison of ChangeEvent.
            List<ChangeEvent> sortedEvents = new List<ChangeEvent>( events );
            sortedEvents.Sort();

            ParseSortedEvents( sortedEvents );
        }

        /// <summary>
        /// Expects the events already in order; it does not sort them itself.
        /// </summary>
        public void ParseSortedEvents( IList<ChangeEvent> events )
        {
            _ranges.Clear();

            // Seed range with no entities covering all time, so later events always have a
            // previous range to close.
            TimeRangeWithEntityIDs tr = new TimeRangeWithEntityIDs();
            tr.StartAsLong = 0;
            tr.StopAsLong = TimeConversion.MaxAsLong;

            _ranges.Add( tr );

            // Entities linked to this camera at the point reached in the event list.
            List<long> entities = new List<long>();

            foreach( ChangeEvent ev in events )
            {
                // An event counts only if it changes whether its entity is linked to this camera;
                // events that repeat the current state add no range.
                if( entities.Contains( ev.EntityID ) )
                {
                    // in the list, not in the new event
                    if( !ev.Cams.Contains( EntityID ) )
                    {
                        // Ends the open range just before this event, then opens a new range with
                        // the shrunken set.
                        _ranges[_ranges.Count - 1].StopAsLong = ev.TimeAsLong - 1;

                        entities.Remove( ev.EntityID );
                        tr = new TimeRangeWithEntityIDs();
                        tr.StartAsLong = ev.TimeAsLong;
                        tr.StopAsLong = TimeConversion.MaxAsLong;
                        tr.EntityIDs.AddRange(entities);

                        _ranges.Add( tr );
                    }
                }
                else
                {
                    if( ev.Cams.Contains( EntityID ) )
                    {
                        // Same closing step as the removal case, but the entity joins the set
                        // before the new range takes its snapshot.
                        _ranges[_ranges.Count - 1].StopAsLong = ev.TimeAsLong - 1;

                        entities.Add( ev.EntityID );
                        tr = new TimeRangeWithEntityIDs();
                        tr.StartAsLong = ev.TimeAsLong;
                        tr.StopAsLong = TimeConversion.MaxAsLong;
                        tr.EntityIDs.AddRange(entities);

                        _ranges.Add( tr );
                    }
                }
            }
        }

        /// <summary>
        /// Copying starts at the range holding start and ends after the range holding stop; if no
        /// range holds start, the result is empty. Example: ranges [0,99] none, [100,199] {5},
        /// [200,Max] none, with start 150 and stop 250, gives [150,199] {5} once empty ranges are
        /// dropped.
        /// </summary>
        public IList<TimeRangeWithEntityIDs> GetTimeRanges( long start, long stop )
        {
            List<TimeRangeWithEntityIDs> list = new List<TimeRangeWithEntityIDs>();

            bool hasStartedCopying = false;
            foreach (TimeRangeWithEntityIDs range in _ranges)
            {
                if (range.ContainsTime(start))
                {
                    hasStartedCopying = true;
                }

                if (hasStartedCopying)
                {
                    // Copies are added, so the clamping below never changes the stored ranges.
                    AddCopyToList(range, ref list);
                }

                if (range.ContainsTime(stop))
                {
                    break;
                }
            }

            if (list.Count > 0)
            {
                // Trims the outer ranges to the window, because the matched ranges may reach past
                // start or stop.
                list[0].StartAsLong = Math.Max(list[0].StartAsLong, start);
                list[list.Count - 1].StopAsLong = Math.Min(list[list.Count - 1].StopAsLong, stop);

                // ranges without entity ids are not shown to the user
                list.RemoveAll((range) => range.EntityIDs.Count == 0);
            }

            return list;
        }

        private void AddCopyToList( TimeRangeWithEntityIDs tr, ref List<TimeRangeWithEntityIDs> list )
        {
            TimeRangeWithEntityIDs ntr = new TimeRangeWithEntityIDs();
            ntr.EntityIDs.AddRange( tr.EntityIDs );
            ntr.StartAsLong = tr.StartAsLong;
            ntr.StopAsLong = tr.StopAsLong;
            list.Add( ntr );
        }

        public override string ToString()
        {
            return string.Format( "{0} for {1}, {2} timeranges", this.GetType().Name, EntityID, _ranges.Count );
        }
    }
}
