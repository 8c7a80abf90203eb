/*
 * Reports resources as available only if every wrapped checker agrees, stopping at the first
 * refusal. An empty set of checkers reports available.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base.ResourceChecks
{
	public class CompositeResourceChecker : IResourceChecker
	{
		private readonly IEnumerable<IResourceChecker> _checkers;

		public CompositeResourceChecker(IEnumerable<IResourceChecker> checkers)
		{
			_checkers = checkers;
		}

		#region IResourceChecker Members

		public bool AreResourcesAvailable()
		{
			return _checkers.All(checker => checker.AreResourcesAvailable());
		}

		#endregion
	}
}
