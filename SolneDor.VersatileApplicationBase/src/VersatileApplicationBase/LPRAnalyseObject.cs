/*
 * Mutable holder for LPR analysis figures. The constructor sets only ProcessingTime and
 * LetterHeight, leaving Slope and Slant at zero.
 */
namespace SolneDor.VersatileApplicationBase
{
	public class LPRAnalyseObject
	{
		public int ProcessingTime;
		public int Slope;
		public int Slant;
		public int LetterHeight;

		public LPRAnalyseObject(long time, int letterHeight)
		{
			// This narrowing cast wraps silently in the default unchecked context if time exceeds
			// the int range.
			this.ProcessingTime = (int) time;
			this.LetterHeight = letterHeight;
		}
	}
}
