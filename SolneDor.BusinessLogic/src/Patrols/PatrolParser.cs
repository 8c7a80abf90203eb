/*
 * Turns a patrol into a stream of "show this entity after this delay" steps. The constructor
 * flattens all groups into one list, keeping only camera, digital preset, action and wait entries.
 * GetNext scans forward from the last returned entry, adding up wait entries until it reaches a
 * showable entry. At the end of the list it wraps to the start and carries the delay accumulated
 * so far. _currentIndex is the only state that changes between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Patrols
{
    public class PatrolParser : IPatrolParser
    {
        private readonly TimeSpan _minimumDelay;
        private readonly TimeSpan _defaultDelay;
        private readonly Guid _installationId;
        private readonly List<PatrolEntry> _patrolEntries;
        /// <summary>
        /// Set to -1 so that the first GetNext scan starts at index 0.
        /// </summary>
        private int _currentIndex;

        public PatrolParser(TimeSpan minimumDelay, Patrol patrol)
        {
            _minimumDelay = minimumDelay;
            _defaultDelay = TimeSpan.FromMilliseconds(patrol.DefaultTime);
            _installationId = patrol.InstallationID;
            _patrolEntries = GetAllEntries(patrol).ToList();
            _currentIndex = -1;
        }

        /// <summary>
        /// Example: for [Cam A, Wait 2000, Cam B, Wait 3000], after B the scan adds 3000 and
        /// reaches the end, then restarts from 0 and returns A with 3000 ms. If the list has only
        /// wait entries, or is empty, the result keeps entity -1.
        /// </summary>
        public NextEntryInformation GetNext()
        {
            var nextEntry = GetNext(_currentIndex + 1, 0.0);
            if (nextEntry.EntityId < 0)
            {
                nextEntry = GetNext(0, nextEntry.Delay.TotalMilliseconds);
            }
            return ApplyMinimumDelay(nextEntry);
        }

        /// <summary>
        /// Skips action entries and leaves _currentIndex unchanged; if no entry qualifies, it
        /// returns Guid.Empty with -1.
        /// </summary>
        public EntityIdentifier GetFirstPlayableEntry()
        {
            var firstEntry = _patrolEntries.Find(e => e is PatrolCameraEntry || e is PatrolDigitalPresetEntry);

            if (firstEntry is null)
            {
                return new EntityIdentifier(Guid.Empty, -1);
            }

            return new EntityIdentifier(_installationId, GetEntityId(firstEntry));
        }

        private NextEntryInformation GetNext(int startIndex, double existingDelay)
        {
            double delay = existingDelay;
            for (int i = startIndex; i < _patrolEntries.Count; i++)
            {
                var entry = _patrolEntries[i];
                if (entry is PatrolWaitEntry waitEntry)
                {
                    // Wait times are added in milliseconds; UseDefaultTime takes the patrol's
                    // default instead of the entry's own time.
                    delay += waitEntry.UseDefaultTime ? _defaultDelay.TotalMilliseconds : waitEntry.Time;
                }
                else
                {
                    // This is the only place the position advances, so repeated calls walk through
                    // the list in order.
                    _currentIndex = i;
                    return CreateNextEntryInformation(GetEntityId(entry), delay);
                }
            }
            return CreateNextEntryInformation(-1, delay);
        }

        /// <summary>
        /// Wait entries fall through to -1, but GetNext handles them before this method is reached.
        /// </summary>
        private long GetEntityId(PatrolEntry entry)
        {
            if (entry is PatrolCameraEntry cameraEntry)
            {
                return cameraEntry.CameraID;
            }
            if (entry is PatrolDigitalPresetEntry digitalEntry)
            {
                return digitalEntry.DigitalPresetID;
            }
            if (entry is PatrolActionEntry actionEntry)
            {
                return actionEntry.ActionID;
            }
            return -1;
        }

        private static bool IsValidEntry(PatrolEntry entry)
        {
            return (entry is PatrolCameraEntry)
                || (entry is PatrolDigitalPresetEntry)
                || (entry is PatrolActionEntry)
                || (entry is PatrolWaitEntry);
        }

        private NextEntryInformation CreateNextEntryInformation(long entityId, double delay)
        {
            return new NextEntryInformation(_installationId, entityId, TimeSpan.FromMilliseconds(delay));
        }

        private NextEntryInformation ApplyMinimumDelay(NextEntryInformation existingEntry)
        {
            // The result is never shorter than the minimum: with a 1000 ms minimum, a 0 ms delay
            // becomes 1000 ms.
            var delay = Math.Max(_minimumDelay.TotalMilliseconds, existingEntry.Delay.TotalMilliseconds);
            return new NextEntryInformation(existingEntry.InstallationId, existingEntry.EntityId, TimeSpan.FromMilliseconds(delay));
        }

        /// <summary>
        /// Yields entries in group order and then entry order; ToList in the constructor fixes this
        /// list, so later changes to the patrol's groups are not seen.
        /// </summary>
        private static IEnumerable<PatrolEntry> GetAllEntries(Patrol patrol)
        {
            foreach (PatrolGroup group in patrol.PatrolGroups)
            {
                foreach (PatrolEntry entry in group.PatrolEntries)
                {
                    if (IsValidEntry(entry))
                    {
                        yield return entry;
                    }
                }
            }
        }
    }
}
