using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// interface for sequnces
    /// </summary>
    public interface Sequence : IArchiveMediaInfo, IDisposable
    {
        /// <summary>
        /// The name of this content. 
        /// </summary>
        string Alias { get; }

        /// <summary>
        /// The ID of the underlying entity (Storage).
        /// </summary>
        long ID { get; }

        /// <summary>
        /// The GUID of the underlying entity (Storage).
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// First Timestamp in archive.
        /// </summary>
        long FirstTime { get; }

        /// <summary>
        /// Last Timestamp in archive.
        /// </summary>
        long LastTime { get; }

        /// <summary>
        /// First Timestamp in archive without sequence gaps, e.g. loops without overwritten frames
        /// </summary>
        long DisplayFirstTime { get; }

        /// <summary>
        /// Last Timestamp in archive without sequence gaps, e.g. loops without overwritten frames
        /// </summary>
        long DisplayLastTime { get; }

        /// <summary>
        /// Pass validation state.
        /// </summary>
        bool PassHashValid { get; }

        /// <summary>
        /// Type of the images in this storage.
        /// </summary>
        ImageType ImageType { get; }
        /// <summary>
        /// Kind of sequence stored in this archive.
        /// </summary>
        ISequenceType SequenceType { get; }

        /// <summary>
        /// The entity this exported Data points to.
        /// null not exported.
        /// </summary>
        VideoSourceEntity ExportedEntity { get; }

        /// <summary>
        /// The (usefull, readable) info about how and when this storage will be deleted.
        /// </summary>
        string DeleteInfo { get; }

        /// <summary>
        /// Provider that delivers this sequence's data.
        /// </summary>
        DataProvider IDataProvider { get; }

        /// <summary>
        /// Checks the pass of this Sequence.
        /// Thread sync and error save.
        /// </summary>
        /// <param name="pass">Pass to check.</param>
        /// <returns>True if password is correct or it is insecure.</returns>
        bool CheckPass(String pass);

        /// <summary>
        /// Sets the pass of this Sequence.
        /// Raises StateChanged event.
        /// Thread sync and error save.
        /// </summary>
        /// <param name="pass">Pass to set.</param>
        bool SetPass(String pass);

        /// <summary>
        /// Changes the pass of this Sequence.
        /// Raises StateChanged event.
        /// Thread sync and error save.
        /// </summary>
        /// <param name="oldPass">The old pass.</param>
        /// <param name="newPass">The new pass.</param>
        bool ChangePass(String oldPass, String newPass);

        /// <summary>
        /// Deletes this Sequence.
        /// Thread sync and error save.
        /// </summary>
        bool Delete();

        /// <summary>
        /// Asynchronous version of GetImage.
        /// </summary>
        /// <param name="cb">Callback function invoked when data is available.</param>
        /// <param name="state">State for cb.</param>
        /// <param name="time">Timestamp of the picture</param>
        /// <param name="mode">Goto mode of the picture</param>
        /// <returns>IAsyncResult</returns>
        IAsyncResult BeginGetImage(Action<MediaFrame, object> cb, object state, Int64 time, GotoMode mode);

        /// <summary>
        /// Synchronous version of GetImage.
        /// </summary>
        /// <param name="time">Timestamp of the picture</param>
        /// <param name="mode">Goto mode of the picture</param>
        /// <returns>The requested MediaFrame</returns>
        MediaFrame GetImage(Int64 time, GotoMode mode);

        /// <summary>
        /// Gets media frames from concurrent playback stream if any is available.
        /// </summary>
        /// <param name="cb">Callback function invoked when data is available. First parameter may be null on EndOfStream</param>
        /// <param name="state">State for cb.</param>
        /// <param name="time">Minimum timestamp to query</param>
        /// <returns>IAsyncResult</returns>
        IAsyncResult BeginGetAudio(Action<MediaFrame, Object> cb, Object state, Int64 time);
    }

    /// <summary>
    /// Named content that groups the sequences of one storage.
    /// </summary>
    internal interface Content
    {
        // The name of this content. 
        string Alias { get; }

        // The ID of the underlying entity (Storage).
        long ID { get; }

        IEnumerable<Sequence> GetSequences();
    }
}
