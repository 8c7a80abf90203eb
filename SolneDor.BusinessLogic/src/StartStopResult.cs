/*
 * Carries a start and a stop timestamp as long fields.
 */
namespace SolneDor.BusinessLogic
{
	public class StartStopResult
	{
		public long StartTimestamp;
		public long StopTimestamp;

		public StartStopResult()
		{
		}
	}
}
