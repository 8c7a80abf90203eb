using SolneDor.Base;

namespace SolneDor.BusinessLogic.Patrols
{
    /// <summary>
    /// Interface for parsing and retrieving information of a <see cref="IPatrol"/>.
    /// </summary>
    public interface IPatrolParser
    {
        /// <summary>
        /// Returns the information about the next <see cref="IPatrolEntry"/> in the
        /// sequence.
        /// </summary>
        NextEntryInformation GetNext();

        /// <summary>
        /// Returns the first playable <see cref="IPatrolEntry"/> in the sequence.
        /// </summary>
        EntityIdentifier GetFirstPlayableEntry();
    }
}
