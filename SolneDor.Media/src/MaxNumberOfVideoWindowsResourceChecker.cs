/*
 * Reports resources as available only while RenderFacadeImpl holds fewer than 100 filter graphs.
 */
using SolneDor.Base.ResourceChecks;

namespace SolneDor.Media
{
	public class MaxNumberOfVideoWindowsResourceChecker : IResourceChecker
	{
		public bool AreResourcesAvailable()
		{
			return RenderFacadeImpl.NumberOfFilterGraphs < 100;
		}
	}
}
