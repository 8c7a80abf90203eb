/*
 * Pairs a plate text with group IDs and a number. The properties are get-only, but the GroupIDs
 * list is the caller's own and can still change.
 */
using System.Collections.Generic;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class LprCacheListItem
    {
        public string Lp { get; }

        public List<long> GroupIDs { get; }

        public int InternalMasterDataNumber { get; }

        public LprCacheListItem(string lp, List<long> groupIDs, int internalNumber)
        {
            this.Lp = lp;
            this.GroupIDs = groupIDs;
            this.InternalMasterDataNumber = internalNumber;
        }
    }
}
