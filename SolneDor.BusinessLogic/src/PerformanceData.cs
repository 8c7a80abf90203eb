/*
 * Immutable snapshot that copies the CPU, current memory, commit size and disk usage values from a
 * performance-data response when constructed, and exposes them read-only.
 */
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.BusinessLogic
{
	public class PerformanceData
	{
		public long MilliCpuPercentage { get; }
        public long CurrentMemoryInBytes { get; }

        public long CommitSizeInBytes { get; }

        public long DiskUsageInBytes { get; }

        public PerformanceData(GetPerformanceDataRsp performanceDataResponse)
		{
			MilliCpuPercentage = performanceDataResponse.MilliCpuPercentage;
			CurrentMemoryInBytes = performanceDataResponse.CurrentMemoryInBytes;
            CommitSizeInBytes = performanceDataResponse.CommitSizeInBytes;
            DiskUsageInBytes = performanceDataResponse.DiskUsageInBytes;
        }
	}
}
