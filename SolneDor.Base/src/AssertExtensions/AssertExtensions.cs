/*
 * Polls a caller's variable until it equals an expected value or the wait runs out, then asserts
 * equality with NUnit. The variable is passed by ref, so writes made elsewhere to that variable
 * are seen.
 */
namespace SolneDor.Base.AssertExtensions
{
    public class AssertExtensions
    {
        public static void WaitForObjectState ( object expectedState, ref object currentState, long timeout, int interval, string message )
        {
            // wait for result to be stored to var
            long cnt = 0;
            while ( !expectedState.Equals ( currentState ) )
            {
                System.Threading.Thread.Sleep ( interval );
                cnt += interval;
                // Only sleep time is counted: with timeout 1000 and interval 500, the loop breaks
                // after the third sleep, when the count reaches 1500.
                if ( cnt > timeout )
                {
                    break;
                }
            }
            NUnit.Framework.Assert.True ( expectedState.Equals ( currentState ), message );
        }

        public static void WaitForObjectState ( object expectedState, ref object currentState, long timeout, string message )
        {
            // wait for result to be stored to var
            WaitForObjectState ( expectedState, ref currentState, timeout, 500, message );
        }
    }
}
