/*
 * Immutable pair of an LprNo and a TriggerTimeStamp, both fixed at construction.
 */
namespace SolneDor.VersatileApplicationBase
{
	public class DelayReturnObject
	{
		public readonly int LprNo;
		public readonly long TriggerTimeStamp;

		public DelayReturnObject(int lpr, long ts)
		{
			this.LprNo = lpr;
			this.TriggerTimeStamp = ts;
		}
	}
}
