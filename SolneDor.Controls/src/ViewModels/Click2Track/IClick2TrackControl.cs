using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.GridObject;

namespace SolneDor.Controls.ViewModels.Click2Track
{
    /// <summary>
    /// A tile that can jump to another camera while tracking and keep a navigable history of each
    /// jump.
    /// </summary>
    public interface IClick2TrackControl
    {
        string Name { get; }

        /// <summary>
        /// Can be used to replace the entity, the stream mode and the time if replacing with an entity.
        /// </summary>
        PlaybackSetting ReplaceClick2TrackGridObject(long cameraID);

        /// <summary>
        /// historyMode selects whether this replacement steps back, steps forward, or records a new
        /// history entry.
        /// </summary>
        void ReplaceClick2TrackGridObject(
            PlaybackSetting playbackSetting,
            HistoryMode historyMode);

        /// <summary>
        /// Speed, Time and StreamMode describe the current playback, so it can be captured in a
        /// PlaybackSetting before the tile is replaced.
        /// </summary>
        float Speed { get; }

        long Time { get; }

        Base.StreamMode StreamMode { get; }

        NavigableExtendedStack<PlaybackSetting> GetClick2TrackHistory();

        /// <summary>
        /// Shares the history stack across replacements, so back and forward survive the tile being
        /// rebuilt.
        /// </summary>
        void HandleClick2TrackReplacement(
            PlaybackSetting playbackSetting,
            NavigableExtendedStack<PlaybackSetting> click2TrackHistory,
            HistoryMode historyMode);
    }
}
