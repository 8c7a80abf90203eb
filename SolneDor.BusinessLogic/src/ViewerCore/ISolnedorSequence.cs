/*
 * Extends ISequence with a reference time plus a directory and file system from
 * System.IO.Abstractions.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.IO.Abstractions;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public interface ISolneDorSequence : ISequence
    {
        long RefTime { get; }
        IDirectoryInfo DirInfo { get; }

        IFileSystem FileSystem { get; }
    }
}
