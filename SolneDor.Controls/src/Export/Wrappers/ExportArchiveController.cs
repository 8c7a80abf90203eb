/*
 * Adapts an IArchiveController to IVideoController so export code can drive and observe archive
 * playback through the common video interface. The constructor subscribes to five archive events
 * and turns them into CurrentTimeChanged and VideoCommandReceived. Playback methods forward to the
 * archive controller and convert between DateTime and its long time through TimeConversion.
 * Hierarchy, command routing and access-restriction members do nothing or always allow. Dispose
 * removes the same five handlers, so it must be called before the archive controller stops
 * referencing this object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Controls.Archive;
using SolneDor.Media.GridObjects;
using VMS.Contract.Controller;
using VMS.Contract.Enums;

namespace SolneDor.Controls.Export.Wrappers
{
    public class ExportArchiveController : IVideoController
    {
        /// <summary>
        /// This is the wrapped controller, and every playback call and time value goes through it.
        /// </summary>
        private readonly IArchiveController _archiveController;
        /// <summary>
        /// Set only by SwitchMode; it has no effect on the archive controller.
        /// </summary>
        private VideoSourceMode _videoSourceMode;

        /// <summary>
        /// These lists stay empty, because AddChild and RemoveChild discard their arguments.
        /// </summary>
        public IReadOnlyList<IVideoFunctions> Children { get; } = new List<IVideoFunctions>();

        public IReadOnlyList<IVideoSource> VideoSources { get; } = new List<IVideoSource>();

        public IReadOnlyList<IVideoController> Controllers { get; } = new List<IVideoController>();

        /// <summary>
        /// Events start with an empty handler so they can be raised without a null check.
        /// </summary>
        public event Action<IAccessRestrictions> AccessRestrictionsChanged = _ => { };

        /// <summary>
        /// Spans the full DateTime range, so no time is restricted.
        /// </summary>
        public IAccessRestrictions AccessRestrictions { get; } = new AccessRestrictions(DateTime.MinValue, DateTime.MaxValue);

        /// <summary>
        /// Starts as Stop and is replaced only through ChangeCommand when the archive controller
        /// reports a pause or a play.
        /// </summary>
        public VideoCommand CurrentCommand { get; private set; } = VideoCommand.Stop();

        public event Action<DateTime> CurrentTimeChanged = _ => { };

        public event Action<VideoCommand> VideoCommandReceived = _ => { }; 

        public ExportArchiveController(IArchiveController archiveController)
        {
            _archiveController = archiveController ?? throw new ArgumentNullException(nameof(archiveController));
            _archiveController.CurrentArchiveTimeChanged += OnCurrentArchiveTimeChanged;
            _archiveController.OnPause += OnPauseTriggered;
            _archiveController.OnPlayForward += OnPlayForwardTriggered;
            _archiveController.OnPlayBackward += OnPlayBackwardTriggered;
            _archiveController.ArchiveObjectsChanged += OnArchiveObjectsChanged;
        }

        /// <summary>
        /// Every right is granted.
        /// </summary>
        public bool HasAccess(AccessRights right) => true;

        public IVideoController ParentController { get; set; }

        public bool IsAttached { get; set; }

        public long Offset { get; set; }

        public void SendCommand(VideoCommand command)
        {
            // is not supported, discard
        }

        public void HandleCommand(VideoCommand command)
        {
            // is not supported, discard
        }

        public void AddChild<V>(V child) where V : IVideoFunctions
        {
            // is not supported, discard
        }

        public void RemoveChild<V>(V child) where V : IVideoFunctions
        {
            // is not supported, discard
        }

        public void ClearChildren()
        {
            // is not supported, discard
        }

        public bool ConsiderAccessRestrictions { get; set; }

        public void SetAccessRestrictions(AccessRestrictions restrictions)
        {
            // is not supported, discard
        }

        /// <summary>
        /// This event is raised after user selects live or archive
        /// </summary>
        public event Action<VideoSourceMode> CurrentModeChanged;

        public bool IsCommandAllowed(VideoCommand command)
        {
            return true;
        }

        /// <summary>
        /// Reads and writes go straight to the archive controller's long time, so this class keeps
        /// no copy of it.
        /// </summary>
        public DateTime CurrentTime
        {
            get => TimeConversion.LongToDateTime(_archiveController.CurrentArchiveTime);
            set => _archiveController.CurrentArchiveTime = TimeConversion.DateTimeToLong(value);
        }

        #region ArchiveController Events

       
        private void OnArchiveObjectsChanged(IList<IArchiveGridObject> archiveGridObjects)
        {
            // Runs on the thread pool: after 500 ms it seeks exactly to the current archive time
            // so the display is redrawn for the changed objects. The handler returns at once
            // without waiting.
            Task.Run(async () =>
            {
                // wait for new image in archive controller
                await Task.Delay(500).ConfigureAwait(false);
                _archiveController.Goto(GotoMode.Exact, _archiveController.CurrentArchiveTime);
            });
        }


        private void ChangeCommand(VideoCommand command)
        {
            // State is updated before the event is raised, so handlers that read CurrentCommand
            // see the new command.
            CurrentCommand = command;
            VideoCommandReceived(CurrentCommand);
        }

        private void OnPlayBackwardTriggered()
        {
            // The command carries the archive controller's current speed.
            ChangeCommand(VideoCommand.PlayBackward(_archiveController.Speed));
        }

        private void OnPlayForwardTriggered()
        {
            ChangeCommand(VideoCommand.PlayForward(_archiveController.Speed));
        }

        private void OnPauseTriggered()
        {
            ChangeCommand(VideoCommand.Stop());
        }

        private void OnCurrentArchiveTimeChanged(long time)
        {
            // The archive's long time is converted to DateTime before listeners are notified.
            CurrentTimeChanged(TimeConversion.LongToDateTime(time));
        }



        public void Goto(DateTime time)
        {
            _archiveController.Goto(GotoMode.Exact, TimeConversion.DateTimeToLong(time));
        }

        /// <summary>
        /// Removes exactly the handlers added in the constructor and leaves this class's own events
        /// as they are.
        /// </summary>
        public void Dispose()
        {
            _archiveController.CurrentArchiveTimeChanged -= OnCurrentArchiveTimeChanged;
            _archiveController.OnPause -= OnPauseTriggered;
            _archiveController.OnPlayForward -= OnPlayForwardTriggered;
            _archiveController.OnPlayBackward -= OnPlayBackwardTriggered;
            _archiveController.ArchiveObjectsChanged -= OnArchiveObjectsChanged;
        }

        public void Stop()
        {
           _archiveController.Pause();
        }

        public void PlayForward()
        {
            // Resets any speed set earlier by Play back to normal speed.
            _archiveController.Speed = 1;
            _archiveController.StartPlayForward();
         }

        public void PlayBackward()
        {
            _archiveController.Speed = 1;
            _archiveController.StartPlayBackward();
        }

        /// <summary>
        /// Speed is stored as given and its sign picks the direction: 2 plays forward, -2 plays
        /// backward at speed -2, and 0 counts as forward. A NaN speed fails both checks and starts
        /// neither.
        /// </summary>
        public void Play(float speed)
        {
            _archiveController.Speed = speed;

            if (speed >= 0)
            {
                _archiveController.StartPlayForward();
            }
            else if(speed <= 0)
            {
                _archiveController.StartPlayBackward();
            }


        }

        public void PlayLive()
        {
            // live mode is not supported
        }

        public void NextFrame()
        {
            _archiveController.StepForward();

        }

        public void PreviousFrame()
        {
           _archiveController.StepBackward();
        }

        #endregion

        /// <summary>
        /// Stores the mode and notifies any subscribers, without touching the archive controller.
        /// </summary>
        public void SwitchMode(VideoSourceMode mode)
        {
            _videoSourceMode = mode;
            CurrentModeChanged?.Invoke(mode);

        }

        public VideoSourceMode CurrentMode => _videoSourceMode;
    }
}
