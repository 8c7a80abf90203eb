/*
 * Reads the current process's virtual memory size in whole megabytes, so 3,221,225,472 bytes gives
 * 3072. Gc forces a blocking full collection twice, draining finalizers after each pass.
 */
using System.Diagnostics;

namespace SolneDor.Base.ResourceChecks
{
    public class MemoryInformation : IMemoryInformation
    {
        #region IMemoryInformation Members

        public long GetProcessVirtualMemoryInMegaByte()
        {
            return Process.GetCurrentProcess().VirtualMemorySize64 / 1048576; // 1048576 = (1024 * 1024)
        }

        public void Gc()
        {
            System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        #endregion
    }
}
