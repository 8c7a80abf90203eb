/*
 * Drives archive playback for the grid objects handled by an IGridObjectManager, keeping one
 * shared archive time and moving every handled object to it while Synchronized is on. A lead
 * object leads each move and the rest follow it: the first selected handled object, or else the
 * first handled one. The manager's camera, target-time and selection events flow back through
 * UpdateCurrentArchiveTime into CurrentArchiveTime and CurrentArchiveTimeChanged. Dispose must be
 * called to unsubscribe the three manager handlers added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Archive
{
    public class ArchiveControllerEx : IArchiveController, IDisposable
    {
        private readonly IGridObjectManager _gridObjectManager;
        private long _currentArchiveTime;
        /// <summary>
        /// Starts true, so all handled objects move together until a caller turns synchronization
        /// off.
        /// </summary>
        private bool _synchronized = true;

        public event Action<IList<IArchiveGridObject>> ArchiveObjectsChanged;
        public event Action OnPause;
        public event Action OnPlayBackward;
        public event Action OnPlayForward;
        public event Action<long> CurrentArchiveTimeChanged;

        public bool IsLprMode { get; set; }

        public bool Synchronized
        {
            get => _synchronized;
            set
            {
                _synchronized = value;
                // Only switching on acts at once, by pulling the other objects to the current
                // time; switching off leaves every object where it is.
                if (_synchronized)
                {
                    SynchronizeCameraTargetTime(CurrentArchiveTime);
                }
            }
        }

        public bool JumpGaps { get; set; }

        public float Speed { get; set; }

        public long CurrentArchiveTime
        {
            get { return _currentArchiveTime; }
            // The task from SetCurrentArchiveTime is dropped, so the assignment returns before the
            // grid objects have reached the new time.
            set { SetCurrentArchiveTime(value); }
        }

        public Task SetCurrentArchiveTime(long time, long precision = 1)
        {
            var task = Task.CompletedTask;
            // Passing long.MinValue as precision forces the goto even when the time is unchanged;
            // otherwise an equal time does nothing.
            if (CurrentArchiveTime != time || precision == long.MinValue)
            {
                _currentArchiveTime = time;
                // The object list is taken on the calling thread, and the event below fires at
                // once, before the background goto has finished.
                var archiveGridObjects = GetSynchronizedArchiveGridObjects();
                task = Task.Run(() => { SetTargetTimeForGridObjects(archiveGridObjects, time, precision); });
                CurrentArchiveTimeChanged?.Invoke(time);
            }

            return task;
        }

        public void StartPlayback(long time, float speed)
        {
            // When DelegateUtils.CheckAccess returns true, the same call is re-run on a
            // thread-pool task and this call returns at once.
            if (DelegateUtils.CheckAccess())
            {
                Task.Factory.StartNew(() =>{StartPlayback(time, speed);});
                return;
            }

            _currentArchiveTime = time;
            Speed = speed;
            // A speed of zero stores the time and pauses, but CurrentArchiveTimeChanged is not
            // raised on this path.
            if (speed == 0)
            {
                Pause();
                return;
            }

            // Plays from _currentArchiveTime, which was just set above, after pausing the
            // synchronized objects.
            StartPlayback();
            CurrentArchiveTimeChanged?.Invoke(time);
            if (speed > 0)
            {
                OnPlayForward?.Invoke();
            }
            else
            {
                OnPlayBackward?.Invoke();
            }
        }

        public long SelectedCamID
        {
            get
            {
                if (_gridObjectManager.SelectedGridObject != null)
                {
                    return _gridObjectManager.SelectedGridObject.EntityID;
                }

                // -1 means no grid object is selected.
                return -1;
            }
        }

        /// <summary>
        /// Checks every handled object, not only the synchronized set.
        /// </summary>
        public bool IsPlaying => _gridObjectManager.HandledGridObjects().Any(a => a.IsPlaying);

        public ArchiveControllerEx(IGridObjectManager gridObjectManager)
        {
            _gridObjectManager = gridObjectManager;
            _gridObjectManager.HandledCamerasChanged += OnHandledCamerasChanged;
            _gridObjectManager.TargetTimeChanged += OnTargetTimeChanged;
            _gridObjectManager.SelectedGridObjectChanged += OnSelectedGridObjectChanged;
        }

        private void OnSelectedGridObjectChanged(IArchiveGridObject archiveGridObject)
        {
            UpdateCurrentArchiveTime();
        }

        private void OnTargetTimeChanged(IArchiveGridObject archiveGridObject, long time)
        {
            UpdateCurrentArchiveTime();
        }

        private void UpdateCurrentArchiveTime()
        {
            var syncArchiveGridObject = GetSyncArchiveGridObject();
            // A TargetTime of zero is ignored, so an object without a position never resets the
            // shared time to zero; an equal time raises no event.
            if (syncArchiveGridObject != null && syncArchiveGridObject.TargetTime != 0 && _currentArchiveTime != syncArchiveGridObject.TargetTime)
            {
                _currentArchiveTime = syncArchiveGridObject.TargetTime;
                CurrentArchiveTimeChanged?.Invoke(_currentArchiveTime);
            }
        }

        public void AlarmForward()
        {
            var archiveObjects = GetSynchronizedArchiveGridObjects().ToList();
            if (archiveObjects.Any(x => x.AlarmRanges.Any()))
            {
                var ranges = new List<Range>();
                archiveObjects.ForEach(item =>
                {
                    // For each object this takes the first recording alarm range starting more
                    // than one unit after its TargetTime. For example, targets 100 and 200 with
                    // next ranges at 150 and 300 give startTime 150, and every object jumps there.
                    var range =
                        item.AlarmRanges.FirstOrDefault(x => (x.Start > item.TargetTime + 1 && x.IsRecording));
                    if (range != null && range.IsRecording)
                    {
                        ranges.Add(range);
                    }
                });
                if (ranges.Count == 0)
                {
                    return;
                }

                var startTime = ranges.Min(x => x.Start);

                if (IsPlaying)
                {
                    StartPlayback(archiveObjects, startTime);
                }
                else
                {
                    // When paused, the objects are only positioned at the alarm start, without
                    // playing.
                    archiveObjects.ForEach(obj => obj.Goto(GotoMode.Backwards, startTime));
                }
            }
        }

        public bool AreRangesAvailable(Guid installationID, long id)
        {
            // True only when every synchronized object has received its ranges, and also true when
            // there are none, since All on an empty set is true.
            return GetSynchronizedArchiveGridObjects().All(x => x.RangesReceived);
        }

        public void OnBeginUpdateTimeranges()
        {
            Task.Factory.StartNew(UpdateTimeranges);
        }

        public void Dispose()
        {
            _gridObjectManager.HandledCamerasChanged -= OnHandledCamerasChanged;
            _gridObjectManager.TargetTimeChanged -= OnTargetTimeChanged;
            _gridObjectManager.SelectedGridObjectChanged -= OnSelectedGridObjectChanged;
        }

        public IArchiveGridObject GetArchiveGridObject(Guid installationID, long entityID)
        {
            return _gridObjectManager.Get(installationID, entityID);
        }

        public IGridObjectManager GetGridObjectManager()
        {
            return _gridObjectManager;
        }

        public void Goto(GotoMode mode, long time)
        {
            // Acts on every handled object, whatever Synchronized is.
            _gridObjectManager.HandledGridObjects().ForEach(obj => obj.Goto(mode, time));
        }

        public void JumpGapForward(IArchiveGridObject archiveGridObject)
        {
            var archiveObjects =
                Synchronized
                    ? GetSynchronizedArchiveGridObjects().ToList()
                    : new List<IArchiveGridObject>() {archiveGridObject};

            // Jumps only when every object sits in a gap; if any one is inside a range, nothing
            // moves.
            if (archiveObjects.All(x => x.IsInRange == false))
            {
                var ranges = new List<Range>();
                archiveObjects.ForEach(item =>
                {
                    var range =
                        item.CummulatedRanges
                            .FirstOrDefault(x => x.Start >= item.TargetTime && x.IsRecording);
                    if (range != null && range.IsRecording)
                    {
                        ranges.Add(range);
                    }
                });
                if (ranges.Count == 0)
                {
                    return;
                }

                var startTime = ranges.Min(x => x.Start);
                archiveObjects.ForEach(obj => obj.Goto(GotoMode.Forwards, startTime));
                StartPlayback(archiveObjects, startTime);
            }
        }

        public void JumpGapBackward(IArchiveGridObject archiveGridObject)
        {
            var archiveObjects =
                Synchronized
                    ? GetSynchronizedArchiveGridObjects().ToList()
                    : new List<IArchiveGridObject>() {archiveGridObject};

            if (archiveObjects.All(x => x.IsInRange == false))
            {
                var ranges = new List<Range>();
                archiveObjects.ForEach(item =>
                {
                    var range =
                        item.CummulatedRanges
                            .LastOrDefault(x => x.Stop <= item.TargetTime && x.IsRecording);
                    if (range != null && range.IsRecording)
                    {
                        ranges.Add(range);
                    }
                });
                if (ranges.Count == 0)
                {
                    return;
                }

                var startTime = ranges.Max(x => x.Stop);
                // GotoMode.Forwards is used here as well, although the jump goes back in time.
                archiveObjects.ForEach(obj => obj.Goto(GotoMode.Forwards, startTime));
                StartPlayback(archiveObjects, startTime);
            }
        }

        /// <summary>
        /// Pauses only the synchronized set, while PauseAll below reaches every handled object;
        /// both set speed to zero and raise OnPause.
        /// </summary>
        public void Pause()
        {
            GetSynchronizedArchiveGridObjects().ForEach(gridObject =>
            {
                gridObject.Pause();
                gridObject.Speed = 0;
            });
            OnPause?.Invoke();
        }

        public void PauseAll()
        {
            _gridObjectManager.HandledGridObjects().ForEach(gridObject =>
            {
                gridObject.Pause();
                gridObject.Speed = 0;
            });
            OnPause?.Invoke();
        }

        public void SetTimeForSlowDevice(long time, long id)
        {

        }

        public void StartPlayBackward()
        {
            StartPlayback();
            OnPlayBackward?.Invoke();
        }

        public void StartPlayForward()
        {
            StartPlayback();
            OnPlayForward?.Invoke();
        }

        public void StepBackward()
        {
            Step(-1);
            OnPause?.Invoke();
        }

        /// <summary>
        /// Count is -1 or +1 from StepBackward and StepForward, and its sign picks the goto
        /// direction.
        /// </summary>
        private void Step(Int32 count)
        {
            var syncArchiveGridObject = GetSyncArchiveGridObject();
            if (syncArchiveGridObject != null)
            {
                var gotoMode = GotoMode.Forwards;
                if (count < 0)
                {
                    gotoMode = GotoMode.Backwards;
                }

                long time;
                var frameTime = syncArchiveGridObject.FrameTime;
                // Without a frame time, the step starts from TargetTime. Otherwise the offset is
                // removed from the frame time before stepping and from the result after it, so the
                // time passed on is offset-free.
                if (frameTime == 0)
                {
                    frameTime = syncArchiveGridObject.TargetTime;
                    time = syncArchiveGridObject.Step(gotoMode, frameTime + count);
                }
                else
                {
                    frameTime = syncArchiveGridObject.RemoveOffsetFromTime(frameTime);
                    time = syncArchiveGridObject.Step(gotoMode, frameTime + count);
                    time = syncArchiveGridObject.RemoveOffsetFromTime(time);
                }

                // The lead object has moved through its own Step; only the others are sent to the
                // new time, and only when synchronized and the time is positive.
                SynchronizeCameraTargetTime(time);
            }
        }

        public void StepForward()
        {
            Step(1);
            OnPause?.Invoke();
        }

        public void UpdateTimeranges()
        {
            _gridObjectManager.HandledGridObjects().ForEach(obj => obj.UpdateRanges());
        }

        private void OnHandledCamerasChanged(List<IArchiveGridObject> newArchiveGridObjects)
        {
            // The start position is set first, then the selection and ranges are refreshed, before
            // the new objects are handled below.
            SetArchiveInitialTime();
            UpdateArchiveGridObjects();

            foreach (var archiveGridObject in newArchiveGridObjects)
            {
                // A new object joins running playback at the current speed and time, or, when
                // nothing plays, is parked on the current time with precision 1.
                if (IsPlaying)
                {
                    if (!archiveGridObject.IsPlaying)
                    {
                        archiveGridObject.Speed = Speed;
                        archiveGridObject.Synchronized = Synchronized;
                        archiveGridObject.Play(CurrentArchiveTime);
                    }
                }
                else
                {
                    archiveGridObject.Goto(GotoMode.Backwards, CurrentArchiveTime, 1);
                }
            }
        }

        private IArchiveGridObject GetSyncArchiveGridObject()
        {
            // Returns null only when the manager handles no objects.
            var archiveObj = _gridObjectManager.HandledGridObjects().FirstOrDefault(x => x.IsSelected);
            if (archiveObj == null)
            {
                archiveObj = _gridObjectManager.HandledGridObjects().FirstOrDefault();
            }

            return archiveObj;
        }

        public IEnumerable<IArchiveGridObject> GetSynchronizedArchiveGridObjects()
        {
            // When unsynchronized, this is a list holding only the lead object, or an empty list.
            if (Synchronized)
            {
                return _gridObjectManager.HandledGridObjects();
            }

            var syncArchiveGridObject = GetSyncArchiveGridObject();
            var archiveGridObjects = new List<IArchiveGridObject>();
            if (syncArchiveGridObject != null)
            {
                archiveGridObjects.Add(syncArchiveGridObject);
            }

            return archiveGridObjects;
        }

        /// <summary>
        /// Worked out again on each access and copied with ToList; the lead object is left out by
        /// comparing GridObjectID.
        /// </summary>
        private IEnumerable<IArchiveGridObject> OtherArchiveGridObjects =>
            GetSynchronizedArchiveGridObjects().Where(obj =>
                obj.GridObjectID != GetSyncArchiveGridObject()?.GridObjectID).ToList();

        private void SynchronizeCameraTargetTime(long time)
        {
            if (Synchronized && time > 0)
            {
                OtherArchiveGridObjects.ForEach(obj => obj.Goto(GotoMode.Backwards, time));
            }
        }

        protected void SetArchiveInitialTime()
        {
            // Only when no time has been chosen yet does the lead object pick its own start
            // position.
            if (CurrentArchiveTime == 0)
            {
                GetSyncArchiveGridObject()?.InitializeStartPosition();
            }
        }

        private void SetTargetTimeForGridObjects(IEnumerable<IArchiveGridObject> archiveGridObjects, long targetTime, long precision)
        {
            // The lead object gets the requested precision; the others get it after
            // AdjustPrecisionOnCount has changed it by ref, based on the count of the whole list
            // including the lead object.
            GetSyncArchiveGridObject()?.Goto(GotoMode.Forwards, targetTime, precision);
            PFrameNavigationDecider.AdjustPrecisionOnCount(archiveGridObjects.Count(), ref precision);
            OtherArchiveGridObjects.ForEach(obj => obj.Goto(GotoMode.Forwards, targetTime, precision));
        }

        private void StartPlayback(List<IArchiveGridObject> archiveGridObjects, long startTime)
        {
            // Speed and the sync flag are set on all objects before any Play call, so none starts
            // with an old speed.
            archiveGridObjects.ForEach(archiveGridObject => archiveGridObject.Speed = Speed);
            archiveGridObjects.ForEach(archiveGridObject => archiveGridObject.Synchronized = _synchronized);

            archiveGridObjects.ForEach(archiveGridObject => archiveGridObject.Play(startTime));
        }

        private void StartPlayback()
        {
            var archiveObjects = GetSynchronizedArchiveGridObjects().ToList();
            // All objects are paused with speed zero before the restart; the global synchronizer
            // is cleared except for a SingleGridObjectManager.
            archiveObjects.ForEach(gridObject => gridObject.Pause());
            archiveObjects.ForEach(gridObject => gridObject.Speed = 0);

            if (!(_gridObjectManager is SolneDor.Controls.ViewModels.ArchiveMode.SingleGridObjectManager))
            {
                BufferedFrameRequesterEx.ClearGlobalSynchronizer();
            }

            if (archiveObjects.Count != 0)
            {
                StartPlayback(archiveObjects, CurrentArchiveTime);
            }
        }

        protected virtual void UpdateArchiveGridObjects()
        {
            var archiveObjectManager = _gridObjectManager.HandledGridObjects();

            if (archiveObjectManager.Any())
            {
                // Selects the first object when none is selected, so the lead object is a selected
                // one.
                if (!archiveObjectManager.Any(o => o.IsSelected))
                {
                    archiveObjectManager.First().IsSelected = true;
                }
            }

            // Each object refreshes its ranges on its own task, and the event is raised without
            // waiting for them.
            archiveObjectManager.ForEach(obj => Task.Run(() => obj.UpdateRanges()));
            RaiseArchiveObjectsChanged(archiveObjectManager);
        }

        protected void RaiseArchiveObjectsChanged(List<IArchiveGridObject> list)
        {
            ArchiveObjectsChanged?.Invoke(list);
        }
    }
}
