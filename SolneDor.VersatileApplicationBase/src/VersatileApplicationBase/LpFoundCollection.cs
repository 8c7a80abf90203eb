/*
 * Keeps found-plate records for a sliding time window: each Add first removes records whose
 * Firsttime is older than now minus TimeToHoldData.
 */
using System.Collections;

using SolneDor.Base;


namespace SolneDor.VersatileApplicationBase
{
    public class LpFoundCollection : CollectionBase
    {
        public long TimeToHoldData = 120000;
        private Logger Log = LoggerFactory.GetLogger(typeof (LpFoundCollection));

        public LpFoundCollection()
        {
        }

        /// <summary>
        /// E.g. now 500000 with the default 120000 removes records with Firsttime below 380000,
        /// keeps one at exactly 380000, and then appends.
        /// </summary>
        public void Add(LpFoundObject lpfo, long now)
        {
            DeleteOlder(now - TimeToHoldData);
            List.Add(lpfo);
        }

        public void DeleteOlder(long time)
        {
            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].Firsttime < time)
                {
                    RemoveAt(i);
                }
            }
        }

        public LpFoundObject this[int index] // Indexer declaration  
        {
            get
            {
                    return (LpFoundObject) List[index];
            }
            set
            {
                // no indexed set operation allowed
            }
        }
    }
}
