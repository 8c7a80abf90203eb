using System.Diagnostics;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The lock of FileProcessCacheLockTests with the process ID it writes and the running check
    /// of the recorded process set by the test (the two virtual hooks of FileProcessCacheLock).
    /// </summary>
    public class TestableFileProcessCacheLock : FileProcessCacheLock
    {
        private long? _lockProcessID;
        private bool? _isProcessRunning;

        public TestableFileProcessCacheLock() : base(new DefaultTimeService())
        {
        }

        public void SetLockProcessID(long? processID) => _lockProcessID = processID;

        public void SetIsProcessRunning(bool running) => _isProcessRunning = running;

        protected override long GetProcessIDForLockFile() => _lockProcessID ?? base.GetProcessIDForLockFile();

        protected override bool IsProcessRunning(Process p) => _isProcessRunning ?? base.IsProcessRunning(p);
    }
}
