using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using SolneDor.Base;
using System.Dynamic;
using SolneDor.BusinessLogic;
using SolneDor.Media.Dewarpers;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System.Runtime.CompilerServices;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    public interface IArchiveGridObject : IDisposable
    {
        #region properties

        long GridObjectID { get; }
        bool SuppressPrivacyMask { get; set; }
        GridPosition GridPosition { get; }
        string Name { get; }
        /// <summary>
        /// This property is write-only, so callers cannot read back the synchronization state.
        /// </summary>
        bool Synchronized { set; }
        bool RangesReceived { get; }
        bool IsInRange { get; }
        ExportInfo ExportInfo { get; }
        ICameraGridObject CameraGridObject { get; }
        #endregion

        Guid InstallationID { get; }
        long EntityID { get; }

        #region public methods

        AudioMode AudioMode { get; }
        float Speed { get; set; }
        float MaxPlayForwardSpeed { get; }
        float MaxPlayBackwardSpeed { get; }

        long FrameTime { get; }
        long TargetTime { get; }

        event Action<IArchiveGridObject, long> FrameTimeChanged;
        event Action<IArchiveGridObject, long> TargetTimeChanged;
        event Action<IArchiveGridObject> VisualRangesUpdated;
        event Action<IArchiveGridObject, bool> IsSelectedChangedEvent;
        event Action<bool> IsInRangeChanged;
        event Action<IArchiveGridObject, ImageOverlay, Uri, Error> ErrorOccurred;
        event Action<IArchiveGridObject, RecordingState> RecordingStateChanged;

        #region replacement for icameragridobject

        bool IsPlaying { get; }

        /// <summary>
        /// precision defaults to 1, the smallest time step.
        /// </summary>
        void Goto(GotoMode mode, long time, long precision = 1);

        long Step(GotoMode mode, long time);

        void InitializeStartPosition();

        /// <summary>
        /// Sets the status to "Play" and request mediaframes from "time"
        /// </summary>
        void Play(long time);

        /// <summary>
        /// Requests FrameSet in requested Range including deblocking functionality. Callback per received frame. If possible, export video information are included.
        /// </summary>
        /// <param name="singleFrameReadyCallback">Callback per frame.</param>
        /// <param name="targetFormat">Gets it requested either in RGB32 or GPU.</param>
        /// <param name="mediaTypes">Range of supported mediatypes.</param>
        /// <param name="track">Track-ID, in which the frames needs to be searched.</param>
        /// <param name="from">Start-Time.</param>
        /// <param name="to">End-Time.</param>
        /// <param name="speed">A synonym for maximum GOP size considered. A hugh number will result in including all frames even if they are far apart from each other.</param>
        void RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, float speed = float.MaxValue);

        /// <summary>
        /// Requests a single MediaFrame via GOTO operation. The intended way is a synchronous GOTO.
        /// Timeout of 10 seconds is used.
        /// </summary>
        /// <param name="gotoMode">IDR_BEFORE_TIME and so on.</param>
        /// <param name="timeStamp">Requested timestamp.</param>
        /// <param name="targetFormat">Targetformat, that is rgb or gpu.</param>
        /// <returns>MediaFrame, that is expected to be as close as possible to the given timestamp. The timestamp might be slightly different, however. Get Empty Framme on error, check with IsEmpty().</returns>
        MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat);

        /// <summary>
        /// Requests a single MediaFrame via GOTO operation. The intended way is a synchronous GOTO.
        /// Timeout of 10 seconds is used.
        /// </summary>
        /// <param name="gotoMode">IDR_BEFORE_TIME and so on.</param>
        /// <param name="timeStamp">Requested timestamp.</param>
        /// <param name="targetFormat">Targetformat, that is rgb or gpu.</param>
        /// <param name="timeout">Timeout, ignoring it, use 10 sec timeout.</param>
        /// <returns>MediaFrame, that is expected to be as close as possible to the given timestamp. The timestamp might be slightly different, however. Get Empty Framme on error, check with IsEmpty().</returns>
        MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat, VmsTimeout timeout);

        void Stop();

        void Pause();

        #endregion

        #region Offset
        /// <summary>
        /// Offset shifts this camera's archive time so several tiles can play in sync;
        /// AddOffsetToTime and RemoveOffsetFromTime should be inverses.
        /// </summary>
        long AddOffsetToTime(long time);
        long RemoveOffsetFromTime(long time);
        long Offset { get; set; }
        #endregion

        bool IsSelected { get; set; }
        bool IsOfflineViewerObject { get; }

        /// <summary>
        /// The ranges are read-only views, and they are only meaningful once RangesReceived is
        /// true.
        /// </summary>
        IReadOnlyCollection<Range> CummulatedRanges { get; }
        IReadOnlyCollection<Range> AlarmRanges { get; }
        IReadOnlyCollection<Range> NormalRanges { get; }
        IReadOnlyCollection<UserComment> Comments { get; }

        Error UpdateRanges();

        void SynchronizeEdgeStorage(long startTime, long endTime);

        VsEdgeStorage EdgeStorageConfig { get; }
        #endregion end of public methods

        bool VerySlowGotoUpdate { get; }

        EntityType Type { get; }
    }

    public interface IArchiveTimeRestrictionCheck
    {
        bool IsAllowed(IToken token, long timestamp);
        /// <summary>
        /// Returns the timestamp adjusted to the token's allowed window, which the caller should
        /// use instead of the requested one.
        /// </summary>
        long GetTimeWithConsideredRestriction(IToken token, long entityId, GotoMode mode, long timestamp);
    }
}
