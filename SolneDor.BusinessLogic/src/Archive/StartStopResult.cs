/*
 * Holds the start and stop timestamps that SetWriteProtection returns.
 */
namespace SolneDor.BusinessLogic.Archive
{
	public class StartStopResult
	{
		public long StartTimestamp;
		public long StopTimestamp;
	}
}
