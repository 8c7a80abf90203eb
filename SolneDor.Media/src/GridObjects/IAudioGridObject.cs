/*
 * Declares a disposable grid object that plays audio: pause, play from a time, stop and seek, with
 * speed, volume, mute and stream or frame time properties, plus events that carry the new target
 * time or frame time as a long.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;

namespace SolneDor.Media.GridObjects
{
    public interface IAudioGridObject : IGridObject, IDisposable
    {
        void Pause();

        Error Play(long time);

        void Stop();

        /// <summary>
        /// When callers omit precision, it is 1.
        /// </summary>
        Error Goto(GotoMode mode, long time, long precision = 1);

        float Speed { get; set; }

        bool HardSynchronization { get; set; }

        long EntityID { get; }

        Guid InstallationID { get; }

        AudioMode AudioMode { get; }

        int Volume { get; set; }

        bool Mute { get; set; }

        bool AudioPermanentOn { get; set; }

        long StreamTime { get; }

        long FrameTime { get; }

        IMediaAgent MediaAgent { get; }

        bool IsPlaying { get; }

        bool IsOfflineViewerObject { get; }


        event Action<long> TargetTimeChanged;
        event Action<long> FrameTimeChanged;

    }
}
