/*
 * Manages the archive bandwidth optimization, chosen from a set of video classification options.
 * Callers ask whether it is enabled and licensed and read or set the current choice. They can also
 * subscribe to changes of the current option or of the whole set.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface IBandwidthOptimizationManager
	{
		event Action<VideoClassificationBandwidthOptimization> CurrentArchiveBandwidthOptimizationChanged;
		event Action AllArchiveBandwidthOptimizationsChanged;

		bool IsArchiveBandwidthOptimizationEnabled();
		bool IsArchiveBandwidthOptimizationLicensed();

		VideoClassificationBandwidthOptimization GetCurrentArchiveBandwidthOptimization();
		void SetCurrentArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization opt);
		IEnumerable<VideoClassificationBandwidthOptimization> GetAllArchiveBandwidthOptimizations();
	}
}
