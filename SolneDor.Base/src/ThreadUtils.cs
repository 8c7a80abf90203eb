/*
 * Blocks the calling thread for a fixed 500 milliseconds.
 */
using System.Threading;

namespace SolneDor.Base
{
    public class ThreadUtils
    {
        public static void SleepAfterCreateNewEntity()
        {
            Thread.Sleep(500);
        }
    }
}
