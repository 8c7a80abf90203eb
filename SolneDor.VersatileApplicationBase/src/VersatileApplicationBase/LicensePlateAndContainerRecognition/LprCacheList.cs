/*
 * Holds a named list of LprCacheListItem entries together with two trigger IDs that start at -1.
 */
using System.Collections;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class LprCacheList : CollectionBase
    {
        /// <summary>
        /// Remains -1 until a caller assigns a trigger.
        /// </summary>
        public long TriggerID = -1;
        public long TriggerIDCalibration = -1;
        public string Name = "";

        public void Add(LprCacheListItem cli)
        {
            this.List.Add(cli);
        }

        public LprCacheListItem this[int index]
        {
            get
            {
                return (LprCacheListItem)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }
    }
}
