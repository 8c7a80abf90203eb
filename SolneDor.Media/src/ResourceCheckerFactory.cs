/*
 * Create always returns the CreateX86 checker: a memory checker limited by RenderFacadeMaxMemory
 * from the configuration.
 */
using SolneDor.Base.Configuration;
using SolneDor.Base;
using SolneDor.Base.ResourceChecks;

namespace SolneDor.Media
{
	public class ResourceCheckerFactory
	{
		public IResourceChecker Create()
		{
			return CreateX86();
		}

		private IResourceChecker CreateX64()
		{
			return new DummyResourceChecker();
		}

		private IResourceChecker CreateX86()
		{
			ResourceChecks config = ConfigurationManager.Conf.ResourceChecks;
			var memoryResourceChecker = new MemoryResourceCheckerWithGarbageCollection(new MemoryInformation(), new ThreadSleep(), config.RenderFacadeMaxMemory);
			// When the configuration enables it, the window-count check is combined with the
			// memory check, and resources count as available only if the composite checker allows
			// it.
			if (config.RenderFacadeUseMaxNumberOfVideoWindows)
				return new CompositeResourceChecker(new IResourceChecker[] { new MaxNumberOfVideoWindowsResourceChecker(), memoryResourceChecker });
			else
				return memoryResourceChecker;
		}
	}
}
