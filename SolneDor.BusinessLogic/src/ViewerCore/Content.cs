using System.Collections.Generic;
using System.IO.Abstractions;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// Sequence container which has a unique alias
    /// </summary>
    interface Content
    {
        /// <summary>
        /// Unique content name (only relevant for offline content, online content are videosources with real unique names)
        /// </summary>
        string Alias { get; }

        /// <summary>
        /// Unique content id (only relevant for offline content)
        /// </summary>
        long ID { get; }

        /// <summary>
        /// Returns all available sequences
        /// </summary>
        IEnumerable<ISequence> GetSequences();
    }
}
