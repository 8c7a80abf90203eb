/*
 * Immutable pairing of an LPR number with a trigger time stamp, both fixed by the constructor.
 */
using Lanratra.Analytics.Contract.DataClasses;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class DelayReturnObject
    {
        public readonly int LprNo;
        public readonly long TriggerTimeStamp;


        public DelayReturnObject(int lpr, long ts)
        {
            LprNo = lpr;
            TriggerTimeStamp = ts;
        }
    }
}
