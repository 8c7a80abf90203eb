using System;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// A container for recorded media samples from one source. Each sample has a fixed start and end time.
    /// This makes sequent sample headers redundant, which must be done by the source, to.
    /// This redundancy and the desire to access files directly, are the reasons to generate a different Sample type
    /// instead of passing the client API sample type.
    /// </summary>
    public interface ISequence : IArchiveMediaInfo, IDisposable
    {
        /// <summary>
        /// Alias can be set, unlike the alias on Content.
        /// </summary>
        string Alias { get; set; }

        /// <summary>
        /// Gets the physical path of sequenced data
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Backward compatible, because sequence has no unique id any more i.e.
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Each sequence has a unique guid.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// First real data start
        /// </summary>
        long FirstTime { get; }

        /// <summary>
        /// Last real data end
        /// </summary>
        long LastTime { get; }

        /// <summary>
        /// First 'virtual' data start (expanded in order to provide the precursor frame)
        /// </summary>
        long DisplayFirstTime { get; }

        /// <summary>
        /// Last 'virtual' data end (expanded in order to provide the precursor frame)
        /// </summary>
        long DisplayLastTime { get; }

        /// <summary>
        /// Reports the result of the stored password hash check, which works together with
        /// CheckPass and SetPass.
        /// </summary>
        bool PassHashValid { get; }

        /// <summary>
        /// Whether the material is Mobotix material.
        /// </summary>
        ImageType ImageType { get; }

        /// <summary>
        /// Tells the two sequence kinds apart.
        /// </summary>
        ISequenceType SequenceType { get; }

        /// <summary>
        /// Entity the material was exported from; DeleteInfo is the text that goes with deletion.
        /// </summary>
        VideoSourceEntity ExportedEntity { get; }
        string DeleteInfo { get; }

        IDataProvider DataProvider { get; }

        /// <summary>
        /// Checks the pass.
        /// </summary>
        /// <param name="pass">The pass.</param>
        bool CheckPass(string pass);

        /// <summary>
        /// Both SetPass and Delete report success as a bool rather than an Error.
        /// </summary>
        bool SetPass(string pass);

        bool Delete();
        /// <summary>
        /// The mode decides which frame is returned for the time; fullFramesOnly limits the result
        /// to full frames.
        /// </summary>
        MediaFrame GetImage(long time, GotoMode mode, bool fullFramesOnly);

        /// <summary>
        /// Returns the Entity Type that the sequence originated from
        /// </summary>
        /// <returns>The EntityType that the sequence originated from</returns>
        EntityType ServerType { get; }

        /// <summary>
        /// Returns the Entity Type that was used to create the sequence.
        /// This will be different to <see cref="ServerType"/>
        /// if the sequence was e.g. created by locked swap manager or server replay.
        /// </summary>
        /// <returns>The EntityType that was source entity used to create the sequence</returns>
        EntityType SourceType { get; }
    }
}
