using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A positive FailoverID is the only reference collected.
    /// </summary>
    internal sealed class SearchInRuntimeVersatileApplication : SearchIn<RuntimeVersatileApplication>
    {
        public SearchInRuntimeVersatileApplication() : base(EntityReferenceSearchResultType.VA)
        {
        }

        protected override List<long> GetIdsToSearch(RuntimeVersatileApplication runtimeVersatileApplication)
        {
            var list = new List<long>();
            if (runtimeVersatileApplication.FailoverID > 0)
            {
                list.Add(runtimeVersatileApplication.FailoverID);
            }

            return list;
        }
    }
}
