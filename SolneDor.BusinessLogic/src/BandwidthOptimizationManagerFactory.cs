/*
 * Holds one process-wide, replaceable bandwidth optimization manager that starts as the
 * no-optimization implementation; assigning null restores that default, so the getter never yields
 * null.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic;

public static class BandwidthOptimizationManagerFactory
{
	private static readonly IBandwidthOptimizationManager DefaultManager = GetDefaultManager();

	private static IBandwidthOptimizationManager ManagerProperty = DefaultManager;

	public static IBandwidthOptimizationManager Manager
	{
		get
		{
			return ManagerProperty;
		}
		set
		{
			ManagerProperty = value ?? DefaultManager;
		}
	}

	private static IBandwidthOptimizationManager GetDefaultManager()
	{
		return new BandwidthOptimizationManagerNoOptimization();
	}
}
