/*
 * Tests a file-based process lock through TestableFileProcessCacheLock, whose SetLockProcessID and
 * SetIsProcessRunning hooks let a test make the lock file name another process and report that
 * process as running. Each test gets a fresh lock on a temp file named from
 * TimeConversion.NowAsLong, with a ten-second timeout, and teardown releases the lock and deletes
 * the file. The tests check Lock, Unlock, ForceUnlock and Renew against IsLocked and
 * OwnerProcessID, expiry once the timeout passes without renewal, and the CACHE_LOCKED error when
 * another process owns the lock.
 */
namespace SolneDor.BusinessLogic
{
	using System;
	using System.IO;
	using System.Diagnostics;
	using System.Threading;

	using SolneDor.Base;

	using NUnit.Framework;

	[TestFixture]
	public class FileProcessCacheLockTests
	{
		private TestableFileProcessCacheLock CacheLockUnderTest;
		private string CacheFile;

		[SetUp]
		public void Init()
		{
			CacheFile = Path.Combine(Path.GetTempPath(), TimeConversion.NowAsLong.ToString() + ".lock");
			CacheLockUnderTest = new TestableFileProcessCacheLock();
			CacheLockUnderTest.FullLockFileName = CacheFile;
			CacheLockUnderTest.Timeout = TimeSpan.FromSeconds(10.0);
		}

		[TearDown]
		public void TearDown()
		{
			if (CacheLockUnderTest != null)
			{
				// The returned Error is ignored, so a lock owned by a simulated other process does
				// not stop teardown, and the file is deleted afterwards either way.
				CacheLockUnderTest.Unlock();
			}
			if (File.Exists(CacheFile))
			{
				File.Delete(CacheFile);
			}
		}

		[Test]
		public void LockAndUnlockWorksCorrect()
		{
			Assert.IsFalse(CacheLockUnderTest.IsLocked());

			CacheLockUnderTest.Lock();

			Assert.IsTrue(CacheLockUnderTest.IsLocked());

			CacheLockUnderTest.Unlock();

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void LockAndForceUnlockWorksCorrect()
		{
			Assert.IsFalse(CacheLockUnderTest.IsLocked());

			CacheLockUnderTest.Lock();

			Assert.IsTrue(CacheLockUnderTest.IsLocked());

            CacheLockUnderTest.ForceUnlock();

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void OwnerProcessIDWorksCorrect()
		{
			Assert.IsFalse(CacheLockUnderTest.IsLocked());
            // OwnerProcessID is -1 whenever the lock is not held.
            Assert.AreEqual(-1, CacheLockUnderTest.OwnerProcessID);

			CacheLockUnderTest.Lock();

			Assert.IsTrue(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(Process.GetCurrentProcess().Id, CacheLockUnderTest.OwnerProcessID);

			CacheLockUnderTest.Unlock();

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(-1, CacheLockUnderTest.OwnerProcessID);

            int otherProcessId = CreateOtherProcessID();
            // Because SetIsProcessRunning(true) is set, no real process with this ID has to exist;
            // the asserts expect the other ID to remain owner after both Lock calls.
            CacheLockUnderTest.SetLockProcessID(otherProcessId);
            CacheLockUnderTest.SetIsProcessRunning(true);
			CacheLockUnderTest.Lock();
			CacheLockUnderTest.Lock();

            Assert.IsTrue(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(otherProcessId, CacheLockUnderTest.OwnerProcessID);

			// ForceUnlock is used because Unlock returns CACHE_LOCKED for a foreign owner, as
			// UnlockReturnsErrorIfLockedByOtherProcess shows.
			CacheLockUnderTest.ForceUnlock();
		}
        
		[Test]
		public void RenewCreatesLock()
		{
			Assert.IsFalse(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(-1, CacheLockUnderTest.OwnerProcessID);

			// Renew on a free lock acquires it for the current process.
			CacheLockUnderTest.Renew();

			Assert.IsTrue(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(Process.GetCurrentProcess().Id, CacheLockUnderTest.OwnerProcessID);

			CacheLockUnderTest.Unlock();

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(-1, CacheLockUnderTest.OwnerProcessID);
		}
        
		[Test]
		public void LockTimesOut()
		{
			CacheLockUnderTest.Timeout = TimeSpan.FromSeconds(1.0);

			Error error = CacheLockUnderTest.Lock();

			Assert.AreEqual(Error.OK, error);
			Assert.IsTrue(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(Process.GetCurrentProcess().Id, CacheLockUnderTest.OwnerProcessID);

			// With a 1 s timeout this sleeps 2000 ms, so the unrenewed lock has expired and
			// IsLocked reports false even though the file was never removed.
			Thread.Sleep((int)(2.0 * CacheLockUnderTest.Timeout.TotalMilliseconds));

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void LockDoesNotTimeOutWithRenew()
		{
			CacheLockUnderTest.Timeout = TimeSpan.FromMilliseconds(50);

            CacheLockUnderTest.Lock();

			Assert.IsTrue(CacheLockUnderTest.IsLocked());
            Assert.AreEqual(Process.GetCurrentProcess().Id, CacheLockUnderTest.OwnerProcessID);

            for(int i = 0, n = 10; i < n; i++)
            {
				// Timeout.Milliseconds is the millisecond component, 50 here, so each pass sleeps
				// 25 ms. Ten passes take about 250 ms, far past one timeout, and the lock stays
				// held only because every Renew restarts it.
				Thread.Sleep(CacheLockUnderTest.Timeout.Milliseconds / 2);
			    CacheLockUnderTest.Renew();
				Assert.IsTrue(CacheLockUnderTest.IsLocked());
                Assert.AreEqual(Process.GetCurrentProcess().Id, CacheLockUnderTest.OwnerProcessID);
			}

			// Sleeps 100 ms with no Renew, twice the timeout, so the lock must now have expired.
			Thread.Sleep(2 * CacheLockUnderTest.Timeout.Milliseconds);

			Assert.IsFalse(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void LockReturnsErrorIfLockedByOtherProcess()
		{
			int otherProcessId = CreateOtherProcessID();
            CacheLockUnderTest.SetLockProcessID(otherProcessId);
            CacheLockUnderTest.SetIsProcessRunning(true);
			CacheLockUnderTest.Lock();

            // Clearing the override makes the following calls act for this process, while the lock
            // file still names the other, running process.
            CacheLockUnderTest.SetLockProcessID(null);

			Error error = CacheLockUnderTest.Lock();

			Assert.AreEqual(ErrorCode.CACHE_LOCKED, error.Code);

            Assert.IsTrue(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void RenewReturnsErrorIfLockedByOtherProcess()
		{
			int otherProcessId = CreateOtherProcessID();
            CacheLockUnderTest.SetLockProcessID(otherProcessId);
            CacheLockUnderTest.SetIsProcessRunning(true);
			CacheLockUnderTest.Lock();
			
            CacheLockUnderTest.SetLockProcessID(null);

			Error error = CacheLockUnderTest.Renew();

			Assert.AreEqual(ErrorCode.CACHE_LOCKED, error.Code);

            Assert.IsTrue(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void UnlockReturnsErrorIfLockedByOtherProcess()
		{
			int otherProcessId = CreateOtherProcessID();
            CacheLockUnderTest.SetLockProcessID(otherProcessId);
            CacheLockUnderTest.SetIsProcessRunning(true);
			CacheLockUnderTest.Lock();
			
            CacheLockUnderTest.SetLockProcessID(null);

			Error error = CacheLockUnderTest.Unlock();

			Assert.AreEqual(ErrorCode.CACHE_LOCKED, error.Code);

            Assert.IsTrue(CacheLockUnderTest.IsLocked());
		}
        
		[Test]
		public void ForceUnlockWorksIfLockedByOtherProcess()
		{
			int otherProcessId = CreateOtherProcessID();
            CacheLockUnderTest.SetLockProcessID(otherProcessId);
            CacheLockUnderTest.SetIsProcessRunning(true);
			CacheLockUnderTest.Lock();
			
            CacheLockUnderTest.SetLockProcessID(null);

			Error error = CacheLockUnderTest.ForceUnlock();

			Assert.AreEqual(ErrorCode.NONE, error.Code);

            Assert.IsFalse(CacheLockUnderTest.IsLocked());
		}
        
		private int CreateOtherProcessID()
		{
			// Gives a small ID in 0..16; for example, own ID 4000 gives 4001 % 17 = 6.
			return (Process.GetCurrentProcess().Id + 1) % 17;
        }
    }
}
