/*
 * Serializable holder for selected alarm and video source IDs; the constructor creates both lists
 * so ToString and callers can read their counts without null checks.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base.Configuration
{
    [Serializable]
    public class ArchiveSelectionState
    {
        public List<long> AlarmIDs;
        public List<long> VideoSourceIDs;

        public ArchiveSelectionState()
        {
            AlarmIDs = new List<long>();
            VideoSourceIDs = new List<long>();
        }

        public override string ToString()
        {
            return "ArchiveSelectionState with " + AlarmIDs.Count + " selected alarms and " + VideoSourceIDs.Count + " selected cameras";
        }
    }
}
