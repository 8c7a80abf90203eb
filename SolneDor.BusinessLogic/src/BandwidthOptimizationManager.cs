namespace SolneDor.BusinessLogic
{
	using System;
	using System.Collections.Generic;
	using SolneDor.BusinessLogic.HeavyweightEntities;

	/// <summary>
	/// Provides functionality to control bandwidth optimization for showing last archive recordings.
	/// </summary>
	public interface BandwidthOptimizationManager
	{
		/// <summary>
		/// Occurs when the current bandwidth-optimization setting has changed.
		/// </summary>
		event Action<VideoClassificationBandwidthOptimization> CurrentArchiveBandwidthOptimizationChanged;

		/// <summary>
		/// Occurs when the bandwidth optimization settings have changed.
		/// </summary>
		event Action AllArchiveBandwidthOptimizationsChanged;

		/// <summary>
		/// Determines whether the <see cref="BandwidthOptimizationManager"/> is enabled to selected the bandwidth optimization.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the <see cref="BandwidthOptimizationManager"/> is enabled to selected the bandwidth optimization; otherwise, <c>false</c>.
		/// </returns>
		bool IsArchiveBandwidthOptimizationEnabled();

		/// <summary>
		/// Determines whether the <see cref="BandwidthOptimizationManager"/>is licensed to selected the bandwidth optimization .
		/// </summary>
		/// <returns>
		///   <c>true</c> is licensed to selected the bandwidth optimization ; otherwise, <c>false</c>.
		/// </returns>
		bool IsArchiveBandwidthOptimizationLicensed();

		/// <summary>
		/// Gets the current archives bandwidth-optimization setting.
		/// </summary>
		/// <returns>The current bandwidth-optimization setting.</returns>
		VideoClassificationBandwidthOptimization GetCurrentArchiveBandwidthOptimization();

		/// <summary>
		/// Sets the current archives bandwidth-optimization setting.
		/// </summary>
		/// <param name="opt">The bandwidth-optimization setting.</param>
		void SetCurrentArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization opt);

		/// <summary>
		/// Gets all available archives bandwidth-optimization settings.
		/// </summary>
		/// <returns>A list of available bandwidth-optimization settings.</returns>
		IEnumerable<VideoClassificationBandwidthOptimization> GetAllArchiveBandwidthOptimizations();
	}
}
