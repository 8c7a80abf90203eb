/*
 * Keeps recently found plates and, on each Add, drops entries whose Firsttime is more than
 * TimeToHoldData before the given time.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System.Collections;

    public class LpFoundCollection : CollectionBase
    {
        public long TimeToHoldData = 120000; // Two Minutes in ms

        public void Add(LpFoundObject lpfo, long now)
        {
            this.DeleteOlder(now - this.TimeToHoldData);
            this.List.Add(lpfo);
        }

        public void DeleteOlder(long time)
        {
            // Walking backwards keeps RemoveAt from shifting entries that have not been checked
            // yet. With now 500000 the cutoff is 380000, so Firsttime 379999 is removed and 380000
            // stays.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].Firsttime < time)
                {
                    this.RemoveAt(i);
                }
            }
        }

        public LpFoundObject this[int index]
        {
            get
            {
                return (LpFoundObject)this.List[index];
            }
            set
            {
            }
        }
    }
}
