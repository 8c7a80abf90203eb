/*
 * Inert manager used as the factory default: it offers no optimizations and no selection, reports
 * the feature as licensed, ignores selection requests and never raises either event.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic;

public class BandwidthOptimizationManagerNoOptimization : IBandwidthOptimizationManager
{
	public event Action? AllArchiveBandwidthOptimizationsChanged;

	public event Action<VideoClassificationBandwidthOptimization>? CurrentArchiveBandwidthOptimizationChanged;

	public IEnumerable<VideoClassificationBandwidthOptimization> GetAllArchiveBandwidthOptimizations()
	{
		// Each call returns a new empty list.
		return new List<VideoClassificationBandwidthOptimization>();
	}

	public VideoClassificationBandwidthOptimization? GetCurrentArchiveBandwidthOptimization()
	{
		return null;
	}

	public bool IsArchiveBandwidthOptimizationEnabled()
	{
		return false;
	}

    public bool IsArchiveBandwidthOptimizationLicensed()
    {
        return true;
    }

	/// <summary>
	/// Does nothing, so GetCurrentArchiveBandwidthOptimization stays null.
	/// </summary>
	public void SetCurrentArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization? opt)
	{
	}
}
