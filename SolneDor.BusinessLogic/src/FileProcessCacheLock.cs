/*
 * Coordinates a cache lock between processes through one file on a shared filesystem. The file
 * holds the owner's process ID, the last renewal time as a number and a readable timestamp. The
 * lock counts as held only while that process is still running and the renewal is younger than
 * Timeout, so a stale file is simply overwritten by the next Lock or Renew. FullLockFileName and
 * Timeout must be set before any call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Implements process lock via a file on a shared filesystem.
    /// Values are stored in text file, one value per line.
    /// Content is text encoded in UTF-8
    /// </summary>
    public class FileProcessCacheLock : IProcessCacheLock
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(FileProcessCacheLock));

        private readonly ITimeService _timeService;
        public string FullLockFileName { get; set; }
        /// <summary>
        /// With the default zero value, IsTimeoutValid is false for any renewal not dated in the
        /// future, so no lock ever counts as held.
        /// </summary>
        public TimeSpan Timeout { get;  set; }

        public FileProcessCacheLock(ITimeService timeService)
        {
            _timeService = timeService;
        }
        
        /// <summary>
        /// Returns -1 when the file is missing, unreadable or its first line is not an integer.
        /// </summary>
        public int OwnerProcessID
        {
            get
            {
                int processID;
                if (!TryGetProcessIDFromLockFile(out processID))
	            {
                    processID = -1;
	            }
                return processID;
            }
        }

        public Error Lock()
        {
            // Lock and Renew behave identically: unless another live, unexpired owner holds the
            // file, it is rewritten with this process and the current time.
            if (IsLockedByOtherProcess())
            {
                return new Error(ErrorCode.ProcessCacheLockWrite);
            }

            return UpdateLockFile();
        }

        public Error Renew()
        {
            if (IsLockedByOtherProcess())
            {
                return new Error(ErrorCode.ProcessCacheLockWrite);
            }

            return UpdateLockFile();
        }

        public Error Unlock()
        {
            // Unlock refuses only while another process holds the lock; an expired or orphaned
            // file is deleted. ForceUnlock skips that check.
            if (IsLockedByOtherProcess())
            {
                return new Error(ErrorCode.ProcessCacheLockWrite);
            }

            return DeleteLockFile();
        }

        public Error ForceUnlock()
        {
            return DeleteLockFile();
        }

        public bool IsLocked()
        {
            // Both parts read the file separately, so either failing to read makes the lock count
            // as free.
            return IsProcessValid() && IsTimeoutValid();
        }

        public bool IsLockedByOtherProcess()
        {
            return IsLocked() && OwnerProcessID != Process.GetCurrentProcess().Id;
        }

        public bool IsLockedByThisProcess()
        {
            return IsLocked() && OwnerProcessID == Process.GetCurrentProcess().Id;
        }

        private bool IsProcessValid()
        {
            bool ret = false;

            int processID;
            if (TryGetProcessIDFromLockFile(out processID))
            {
                Process p;
                try
                {
                    // GetProcessById throws when no such process exists, which is turned into null
                    // and so reported as not running.
                    p = Process.GetProcessById(processID);
                }
                catch (Exception)
                {
                    p = null;
                }

                try
                {
                    // HasExited can throw, for example on a process this one may not inspect; that
                    // case is treated as not running.
                    ret = IsProcessRunning(p);
                }
                catch (Exception ex)
                {
                    Log.Info("IsProcessValid", ex.GetType().Name + " while trying to get running state of process: " + ex.Message);
                    ret = false;
                }
            }

            return ret;
        }

        //jira SES-19164 
        //For the unittests we need a way to check if the Process is Running 
        //Sometimes it is to fast and then a real process ist starting and then the test will fail.
        //Instead we can now override this method to have any processes we need it to be 
        protected virtual bool IsProcessRunning(Process p) => (p != null && !p.HasExited);

        private bool IsTimeoutValid()
        {
            TimeSpan timeOutRenewal;
            if (TryGetLastRenewFromLockFile(out timeOutRenewal))
            {
                // Example: with Timeout of 30 seconds and a renewal 10 seconds ago, 10 s < 30 s
                // and the lock is still valid; at 30 seconds or later it has expired.
                if (timeOutRenewal < Timeout)
                {   // timeout is not yet expired
                    return true;
                }
            }

            return false;
        }

        private Error DeleteLockFile()
        {
            Error ret = Error.OK;
            try
            {
                // A missing file is not an error, so unlocking twice succeeds.
                if (File.Exists(FullLockFileName))
                {
                    File.Delete(FullLockFileName);
                }
            }
            catch (Exception ex)
            {
                ret = new Error(ErrorCode.ProcessCacheLockDelete);
                Log.Info("DeleteLockFile", "Exception deleting " + FullLockFileName + ": " +  ex.GetType().Name);
            }

            return ret;
        }

        private Error UpdateLockFile()
        {
            Error ret = Error.OK;
            try
            {
                File.WriteAllLines(FullLockFileName, GetContentForLockFile(), Encoding.UTF8);
            }
            catch (Exception e)
            {
                Log.Info("UpdateLockFile", "Exception writing to " + FullLockFileName + ": " + e.GetType().Name);
                ret = new Error(ErrorCode.ProcessCacheLockDelete);
            }

            return ret;
        }

        private string[] GetContentForLockFile()
        {
            // The first line is parsed as the owner ID and the second as the renewal time; the
            // third line is never read back.
            return new string[]
                {
                    GetProcessIDForLockFile().ToString(),
                    TimeConversion.DateTimeToLong(_timeService.Now).ToString(),
                    _timeService.Now.ToString("G"),
                };
        }

        /// <summary>
        /// Virtual so a subclass can write a process ID other than the current one.
        /// </summary>
        protected virtual long GetProcessIDForLockFile()
        {
            return Process.GetCurrentProcess().Id;
        }

        private bool TryGetProcessIDFromLockFile(out int processID)
        {
            bool ret = false;
            processID = -1;

            if (File.Exists(FullLockFileName))
            {
                string[] content = Array.Empty<string>();
                try
                {
                    content = File.ReadAllLines(FullLockFileName);
                }
                catch (Exception ex)
                {
                    Log.Info("TryGetProcessIDFromLockFile", "Exception reading " + FullLockFileName + ": " + ex.GetType().Name);
                }

                // If reading failed, content stays empty and the method returns false.
                if (content.Length > 0)
                {
                    string processIDString = content[0];
                    ret = int.TryParse(processIDString, out processID);
                }
            }
            return ret;
        }

        private bool TryGetLastRenewFromLockFile(out TimeSpan timespan)
        {
            bool ret = false;
            // MaxValue as the fallback means any failure reads as an expired lock.
            timespan = TimeSpan.MaxValue;

            if (File.Exists(FullLockFileName))
            {
                string[] content = Array.Empty<string>();
                try
                {
                    content = File.ReadAllLines(FullLockFileName);
                }
                catch (Exception ex)
                {
                    Log.Info("TryGetProcessIDFromLockFile", "Exception reading " + FullLockFileName + ": " + ex.GetType().Name);
                }

                // Needs at least two lines; the first holds the process ID.
                if (content.Length > 1)
                {
                    string lastRenewString = content[1];
                    long lastRenewLong;
                    ret = long.TryParse(lastRenewString, out lastRenewLong);
                    if (ret)
                    {
                        // The difference between now and the stored renewal is read as
                        // milliseconds.
                        timespan = TimeSpan.FromMilliseconds(TimeConversion.DateTimeToLong(_timeService.Now) - lastRenewLong);
                    }
                }
            }

            return ret;
        }
    }
}
