/*
 * Pins the calling thread to a single processor through the Win32 SetThreadAffinityMask call,
 * where core n becomes a mask with only bit n set, so core 2 gives mask 4. A single-processor
 * machine skips the call, and any exception is written to the console rather than rethrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolneDor.Media
{
    public class AffinityForcer
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll")]
        static extern IntPtr SetThreadAffinityMask(IntPtr thread, IntPtr threadAffinityMask);

        public static void SetAffinityForCurrentThread(int numberOfCore)
        {
            try
            {
                Thread thread = Thread.CurrentThread;
                if (Environment.ProcessorCount > 1)
                {
                    SetThreadAffinityMask(GetCurrentThread(), new IntPtr(1 << numberOfCore));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("" + e);
            }
        }
    }
}
