/*
 * Decides whether the process's virtual memory is below a limit in megabytes, taking up to four
 * readings. A failed reading triggers a forced collection and a second reading. If that also
 * fails, it sleeps one second and repeats the read, collect and read sequence once more.
 */
using System;

namespace SolneDor.Base.ResourceChecks
{
	public class MemoryResourceCheckerWithGarbageCollection : IResourceChecker
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (MemoryResourceCheckerWithGarbageCollection));
		private readonly IMemoryInformation _memoryInformation;
		private readonly long _maxMemoryInMegaByte;
		private readonly ISleep _sleep;

		public MemoryResourceCheckerWithGarbageCollection(IMemoryInformation memoryInformation, ISleep sleep, long maxMemoryInMegaByte)
		{
			_memoryInformation = memoryInformation;
			_sleep = sleep;
			_maxMemoryInMegaByte = maxMemoryInMegaByte;
		}

		#region IResourceChecker Members

		public bool AreResourcesAvailable()
		{
			if (IsMemoryAvailableWithGc())
			{
				return true;
			}
			Log.Info("AreResourcesAvailable", "No memory after garbage collection. Wait a little, maybe stopThreads are running.");
			_sleep.Sleep(TimeSpan.FromSeconds(1));
			return IsMemoryAvailableWithGc();
		}

		#endregion

		private bool IsMemoryAvailable()
		{
			// The comparison is strict, so with a limit of 2048 a reading of exactly 2048 MB
			// counts as no memory.
			return _memoryInformation.GetProcessVirtualMemoryInMegaByte() < _maxMemoryInMegaByte;
		}

		private bool IsMemoryAvailableWithGc()
		{
			if (IsMemoryAvailable())
			{
				return true;
			}
			Log.Info("IsMemoryAvailableWithGc", "No memory. Try a Garbage collection.");
			_memoryInformation.Gc();
			return IsMemoryAvailable();
		}
	}
}
