/*
 * A named list of cache items, each holding a plate with a group id and an internal master data
 * number, tagged with two trigger ids.
 */
using System.Collections;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{

    public class LprCacheList : CollectionBase
    {

        public long TriggerID = -1;
        public long TriggerIDCalibration = -1;
        public string Name = "";
        public LprCacheList()
        {
        }
        public void Add(LprCacheListItem cli)
        {
            this.List.Add(cli);
        }
        /// <summary>
        /// Unlike the other collections here, the getter throws for an out-of-range index and the
        /// setter replaces the entry.
        /// </summary>
        public LprCacheListItem this[int index] // Indexer declaration  
        {
            get
            {
                return (LprCacheListItem)(this.List[index]);
            }
            set
            {
                this.List[index] = value;
            }
        }
    }
    public class LprCacheListItem
    {
        public string Lp = "";
        public long GroupID = -1;
        public int InternalMasterDataNumber = -1;
        public LprCacheListItem(string lp, long groupID, int internalNumber)
        {
            Lp = lp;
            GroupID = groupID;
            InternalMasterDataNumber = internalNumber;
        }
    }
}
