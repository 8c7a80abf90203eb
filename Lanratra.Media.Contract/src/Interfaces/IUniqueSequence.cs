/*
 * Gives each sequence a fixed Guid and a camera that can be changed.
 */
using System;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IUniqueSequence
    {
        Guid SequenceId { get; }
        ICameraIdentifier Camera { get; set; }
    }
}
