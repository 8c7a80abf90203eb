using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// A branch location of an installation that is reached through its branch manager service.
    /// </summary>
    public interface IBranch : IDevice
    {
        long GetBranchID();
    }

    /// <summary>
    /// An adapter whose installation has branches; the host picks one to log in to.
    /// </summary>
    public interface IBranchProvider
    {
        IEnumerable<IBranch> Branches();

        void SetPrefferedBranchID(long branchId);
    }
}
