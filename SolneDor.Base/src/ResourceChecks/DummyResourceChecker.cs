/*
 * Resource checker that always reports resources as available.
 */
namespace SolneDor.Base.ResourceChecks
{
	public class DummyResourceChecker : IResourceChecker
	{
		#region IResourceChecker Members

		public bool AreResourcesAvailable()
		{
			return true;
		}

		#endregion
	}
}
