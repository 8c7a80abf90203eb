/*
 * Drives two timeline panels, one for recordings and one as a ruler, for a single archive grid
 * object. It subscribes to the grid object's selection, range, target-time and in-range events and
 * copies the target time into both panels. Mouse drags, wheel turns and shift-key gestures become
 * seeks, zoom steps and edits of export ranges. Range and bookmark updates are moved onto the UI
 * thread before they reach the recordings panel. Seek requests and zoom or selection changes leave
 * through events that an owning player handles. Dispose removes the handlers the constructor
 * attached and disposes the panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ArchiveMode;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class ArchiveMediaSourceViewModelImpl : ObservableObject, IArchiveMediaSourceViewModel, IDisposable
    {
        /// <summary>
        /// Set at the end of Dispose. It makes repeated Dispose calls return early, and it lets
        /// range updates already queued on the UI thread skip their work.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Last pointer position, measured against the recordings panel. Drag deltas are computed
        /// from it, and it is reset to (0,0) when the left button is not pressed and on mouse up.
        /// </summary>
        private Point _oldMousePosition;

        private bool _removeAvailable;
        private RulerPanel _rulerPanel;
        private RecordingsPanel _recordingsPanel;
        private bool _selected;
        /// <summary>
        /// Written only by SetCurrentTargetTime, so it always holds the clamped value.
        /// </summary>
        private long _currentTargetTime;
        private long _startMediaTime;
        private long _stopMediaTime;
        private long _startVisibleMediaTime;
        private long _stopVisibleMediaTime;

        public bool RemoveAvailable
        {
            get => _removeAvailable;
            private set => Set(ref _removeAvailable, value);
        }

        public RulerPanel RulerPanel
        {
            get => _rulerPanel;
            set => Set(ref _rulerPanel, value);
        }

        public RecordingsPanel RecordingsPanel
        {
            get => _recordingsPanel;
            set => Set(ref _recordingsPanel, value);
        }

        public bool Selected
        {
            get => _selected;
            set => Set(ref _selected, value);
        }

        /// <summary>
        /// Falls back to 0 when there is no grid object.
        /// </summary>
        public long CurrentFrameTime => ArchiveGridObject?.FrameTime ?? 0;

        /// <summary>
        /// The setter clamps the value and moves the visible window with it; see
        /// SetCurrentTargetTime.
        /// </summary>
        public long CurrentTargetTime
        {
            get => _currentTargetTime;
            set => SetCurrentTargetTime(value);
        }

        /// <summary>
        /// Start of the recorded span, taken from the cumulated ranges. When there are none it is
        /// long.MinValue and StopMediaTime is long.MaxValue. ZoomOut uses this span to cap the
        /// window.
        /// </summary>
        public long StartMediaTime
        {
            get => _startMediaTime;
            set => Set(ref _startMediaTime, value);
        }

        public long StopMediaTime
        {
            get => _stopMediaTime;
            set => Set(ref _stopMediaTime, value);
        }

        /// <summary>
        /// The visible window is centred on the target time and extends half the panel's visible
        /// duration on each side.
        /// </summary>
        public long StartVisibleMediaTime
        {
            get => _startVisibleMediaTime;
            set => Set(ref _startVisibleMediaTime, value);
        }

        public long StopVisibleMediaTime
        {
            get => _stopVisibleMediaTime;
            set => Set(ref _stopVisibleMediaTime, value);
        }

        /// <summary>
        /// A value of -1 means no start is set. Both selection bounds begin at -1.
        /// </summary>
        public long StartSelectedRangeTime
        {
            get => _startSelectedRangeTime;
            set => Set(ref _startSelectedRangeTime, value);
        }

        public long StopSelectedRangeTime
        {
            get => _stopSelectedRangeTime;
            set => Set(ref _stopSelectedRangeTime, value);
        }

        /// <summary>
        /// Bounds for the target time. A value of 0 or less means that side is not clamped.
        /// </summary>
        public long AbsoluteStartTime { get; set; }
        public long AbsoluteEndTime { get; set; }

        public string Name => Entity?.Name;
        public event Action<Range, Range> SelectedRangeMoved;
        public event Action<int, IArchiveMediaSourceViewModel> ZoomChanged;
        public event Action<IArchiveMediaSourceViewModel> CumulatedRangesChanged;
        public event Action<IArchiveMediaSourceViewModel> SelectedChanged;
        public event Action<long, IArchiveMediaSourceViewModel, long> GotoTime;
        public event Action<bool, IArchiveGridObject> IsInRangeChanged;

        /// <summary>
        /// Uses the current time as the fallback when the grid object reports no frame time.
        /// </summary>
        public ArchiveMediaSourceViewModelImpl(IArchiveGridObject gridObject, IDispatcherWrapper dispatcherWrapper)
            : this(gridObject, dispatcherWrapper, TimeConversion.NowAsLong)
        {
        }

        /// <summary>
        /// When false, a drag only scrolls the timeline, and the seek is sent on mouse up.
        /// </summary>
        private bool _gotoOnMouseMove = true;
        private long _startSelectedRangeTime = -1;
        private long _stopSelectedRangeTime = -1;

        /// <summary>
        /// When gridObject is null the constructor returns right after storing the dispatcher, so
        /// the panels, range lists, Entity and RemoveCommand all stay null.
        /// </summary>
        public ArchiveMediaSourceViewModelImpl(IArchiveGridObject gridObject, IDispatcherWrapper dispatcherWrapper, long fallbackTargetTime)
        {
            _dispatcherWrapper = dispatcherWrapper;
            if (gridObject == null)
            {
                return;
            }
            
            ArchiveGridObject = gridObject;
            ArchiveGridObject.IsSelectedChangedEvent += ArchiveGridObjectOnIsSelectedChangedEvent;
            ArchiveGridObject.VisualRangesUpdated += OnMediaInfoRangesUpdated;
            ArchiveGridObject.TargetTimeChanged += ArchiveGridObjectOnTargetTimeChanged;
            ArchiveGridObject.IsInRangeChanged += ArchiveGridObjectOnIsInRangeChanged;
            SetMouseMoveHandlingForSlowDevices(gridObject);

            RecordingsPanel = new RecordingsPanel();
            RulerPanel = new RulerPanel();

            // A frame time of 0 means the grid object has no position yet, so the fallback (by
            // default the current time) is used instead.
            var targetTime = gridObject.FrameTime;
            if (targetTime == 0)
            {
                targetTime = fallbackTargetTime;
            }
            SetCurrentTargetTime(targetTime);
            RecordingsPanel.CurrentTime = targetTime;
            // Both panels start with a four-hour window of 14,400,000 ms.
            RecordingsPanel.VisibleDuration = (long)TimeSpan.FromHours(4).TotalMilliseconds;
            RulerPanel.CurrentTime = targetTime;
            RulerPanel.VisibleDuration = (long)TimeSpan.FromHours(4).TotalMilliseconds;
            // Both panels share the same handlers, so dragging on either one behaves the same.
            // Positions are always taken relative to the recordings panel.
            RecordingsPanel.MouseEnter += TimelineWPF_MouseEnter;
            RecordingsPanel.MouseDown += TimelineWPF_MouseDown;
            RecordingsPanel.MouseMove += TimelineWPF_MouseMove;
            RecordingsPanel.MouseUp += TimelineWPF_MouseUp;
            RecordingsPanel.MouseWheel += TimelineWPF_MouseWheel;

            RulerPanel.MouseEnter += TimelineWPF_MouseEnter;
            RulerPanel.MouseDown += TimelineWPF_MouseDown;
            RulerPanel.MouseMove += TimelineWPF_MouseMove;
            RulerPanel.MouseUp += TimelineWPF_MouseUp;
            RulerPanel.MouseWheel += TimelineWPF_MouseWheel;

            // Entity stays null when the installation cannot be found. Name is then null and
            // removal stays disabled.
            var installation = InstallationManager.GetInstance().GetInstallation(gridObject.InstallationID);
            if (installation != null)
            {
                Entity = installation.EntityAgent.GetLightweightEntity(gridObject.EntityID);
            }

            NormalRanges = new List<Range>();
            AlarmRanges = new List<Range>();
            CumulatedRanges = new List<Range>();
            Bookmarks = new List<Bookmark>();
            RemoveCommand = new RelayCommand(obj => Remove());
            // Pulls the ranges already present on the grid object. The work runs through the
            // dispatcher, like every later update.
            OnMediaInfoRangesUpdated(ArchiveGridObject);

            // Removal is enabled only when the entity's type equals or derives from the named
            // device category.
            var xxxDeviceCategory = false;
            if (installation != null && Entity != null)
            {
                xxxDeviceCategory = installation.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.DeviceCategoryXXX, Entity.Type);
            }

            if (Entity != null && xxxDeviceCategory)
            {
                RemoveAvailable = true;
            }
        }

        /// <summary>
        /// In-range changes are forwarded only while the grid object is playing; at other times
        /// they are dropped.
        /// </summary>
        private void ArchiveGridObjectOnIsInRangeChanged(bool value)
        {
            if (ArchiveGridObject.IsPlaying)
            {
                IsInRangeChanged?.Invoke(value, ArchiveGridObject);
            }
        }

        /// <summary>
        /// Target-time pushes from the grid object are moved onto the UI thread. They are ignored
        /// while a mouse button is held on a timeline, so playback cannot pull the view away during
        /// a drag.
        /// </summary>
        private void ArchiveGridObjectOnTargetTimeChanged(IArchiveGridObject archiveGridObject, long time)
        {       
            _dispatcherWrapper.ExecuteOnUiThread(() =>
            {
                if (!_isMouseDown)
                {
                    SetCurrentTargetTime(time);
                }
            });
        }
        /// <summary>
        /// Set in MouseDown and cleared in MouseUp.
        /// </summary>
        private bool _isMouseDown;

        public GridPosition GridPosition { get { return ArchiveGridObject.GridPosition; } }

        public RelayCommand RemoveCommand { get; }

        public LightweightEntity Entity { get; }

        private List<Range> NormalRanges { get; set; }
        private List<Range> AlarmRanges { get; set; }

        public List<Range> CumulatedRanges { get; private set; }

        public List<Bookmark> Bookmarks { get; private set; }

        public IArchiveGridObject ArchiveGridObject { get; }

        #region Dispose

        /// <summary>
        /// Panel cleanup runs only when RecordingsPanel is not null. Both panels are created
        /// together in the constructor, so the ruler is handled inside the same check.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            if (RecordingsPanel != null)
            {
                RecordingsPanel.MouseEnter -= TimelineWPF_MouseEnter;
                RecordingsPanel.MouseDown -= TimelineWPF_MouseDown;
                RecordingsPanel.MouseMove -= TimelineWPF_MouseMove;
                RecordingsPanel.MouseUp -= TimelineWPF_MouseUp;
                RecordingsPanel.MouseWheel -= TimelineWPF_MouseWheel;
                RecordingsPanel.Visibility = Visibility.Collapsed;
                RecordingsPanel.Dispose();
                RecordingsPanel = null;

                RulerPanel.MouseEnter -= TimelineWPF_MouseEnter;
                RulerPanel.MouseDown -= TimelineWPF_MouseDown;
                RulerPanel.MouseMove -= TimelineWPF_MouseMove;
                RulerPanel.MouseUp -= TimelineWPF_MouseUp;
                RulerPanel.MouseWheel -= TimelineWPF_MouseWheel;
                RulerPanel.Visibility = Visibility.Collapsed;
                RulerPanel.Dispose();
                RulerPanel = null;
            }

            ArchiveGridObject.IsSelectedChangedEvent -= ArchiveGridObjectOnIsSelectedChangedEvent;
            ArchiveGridObject.VisualRangesUpdated -= OnMediaInfoRangesUpdated;
            ArchiveGridObject.TargetTimeChanged -= ArchiveGridObjectOnTargetTimeChanged;
            ArchiveGridObject.IsInRangeChanged -= ArchiveGridObjectOnIsInRangeChanged;

            _disposed = true;
        }

        #endregion
        #region export range

        /// <summary>
        /// Each call is one step of a toggle that uses CurrentTargetTime. The product decides
        /// whether several export ranges or only one are kept.
        /// </summary>
        public void SetSelectedRange()
        {
            if (ProductInfo.CurrentProduct == Product.Lanratra)
            {
                SetSelectedRangesMultiple();
            }
            else
            {
                SetSelectedRangeSimple();
            }
        }

        /// <summary>
        /// Replaces every export range. The first range becomes the main selection and sets
        /// StartSelectedRangeTime and StopSelectedRangeTime. Later ranges are only added to the
        /// panel. An empty sequence leaves the selection cleared at -1 and -1.
        /// </summary>
        public void SetSelectedRanges(IEnumerable<Range> ranges)
        {
            if (RecordingsPanel == null)
            {
                return;
            }
            RecordingsPanel.SetExportRange(null);
            StartSelectedRangeTime = -1;
            StopSelectedRangeTime = -1;

            var first = true;
            foreach (var range in ranges)
            {
                if (first)
                {
                    SetSelectedRange(range);
                    first = false;
                }
                else
                {
                    RecordingsPanel.AddExportRange(range);
                }
            }
        }

        public void SetSelectedRange(long from, long till)
        {
            SetSelectedRange(new Range(from, till));
        }

        #endregion

        #region zoom

        /// <summary>
        /// Halves the visible duration but never goes below 15,000 ms. For example, 4 h becomes 2
        /// h, and 20 s becomes 15 s. The visible window is recomputed even when the duration did
        /// not change.
        /// </summary>
        public void ZoomIn()
        {
            var newDuration = Math.Max((long)TimeSpan.FromSeconds(15).TotalMilliseconds, RecordingsPanel.VisibleDuration / 2);
            if (RecordingsPanel.VisibleDuration != newDuration)
            {
                RecordingsPanel.VisibleDuration = newDuration;
                RulerPanel.VisibleDuration = newDuration;
            }
            UpdateVisibleMediaTimes(_currentTargetTime);
        }

        /// <summary>
        /// Doubles the duration, capped at the larger of half the recorded span and four hours. For
        /// example, with a 20 h span and an 8 h window, the result is min(max(10 h, 4 h), 16 h) =
        /// 10 h.
        /// </summary>
        public void ZoomOut()
        {
            var newDuration = Math.Min(Math.Max((StopMediaTime - StartMediaTime) / 2, (long)TimeSpan.FromHours(4).TotalMilliseconds), RecordingsPanel.VisibleDuration * 2);
            if (RecordingsPanel.VisibleDuration != newDuration)
            {
                RecordingsPanel.VisibleDuration = newDuration;
                RulerPanel.VisibleDuration = newDuration;
            }
            UpdateVisibleMediaTimes(_currentTargetTime);
        }

        #endregion

        #region colored


        public void SetColoredRanges(IEnumerable<Range> ranges)
        {
            RecordingsPanel.SetColoredRanges(ranges);
        }

        public void ClearColoredRanges()
        {
            RecordingsPanel.ClearColoredRanges();
        }

        #endregion
        #region Private Methods



        /// <summary>
        /// Selected follows the grid object, but SelectedChanged is raised only when it becomes
        /// selected, not when it is deselected.
        /// </summary>
        private void ArchiveGridObjectOnIsSelectedChangedEvent(IArchiveGridObject archiveGridObject, bool value)
        {
            Selected = value;
            if (Selected)
            {
                SelectedChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Grid objects flagged for very slow goto updates are not sent a seek on every mouse move.
        /// </summary>
        private void SetMouseMoveHandlingForSlowDevices(IArchiveGridObject archiveGridObject)
        {
            _gotoOnMouseMove = !archiveGridObject.VerySlowGotoUpdate;
        }

        /// <summary>
        /// Clamps the time to the absolute bounds. For example, with AbsoluteStartTime 1000, a time
        /// of 500 becomes 1000. Each panel is written only when its time differs, but
        /// PropertyChanged is raised on every call.
        /// </summary>
        private void SetCurrentTargetTime(long time)
        {
            if (AbsoluteStartTime > 0 && time < AbsoluteStartTime)
            {
                time = AbsoluteStartTime;
            }

            if (AbsoluteEndTime > 0 && time > AbsoluteEndTime)
            {
                time = AbsoluteEndTime;
            }

            if (RecordingsPanel != null && RecordingsPanel.CurrentTime != time)
            {
                RecordingsPanel.CurrentTime = time;
            }
            
            if (RulerPanel != null && RulerPanel.CurrentTime != time)
            {
                RulerPanel.CurrentTime = time;
            }

            _currentTargetTime = time;
            RaisePropertyChanged(nameof(CurrentTargetTime));
            UpdateVisibleMediaTimes(time);
        }

        /// <summary>
        /// When both panels exist, the ruler's values overwrite the recordings panel's. The zoom
        /// methods keep both durations equal. Example: time 10,000,000 with 14,400,000 ms visible
        /// gives a window from 2,800,000 to 17,200,000.
        /// </summary>
        private void UpdateVisibleMediaTimes(long time)
        {
            if (RecordingsPanel != null)
            {
                StartVisibleMediaTime = time - RecordingsPanel.VisibleDuration / 2;
                StopVisibleMediaTime = time + RecordingsPanel.VisibleDuration / 2;
            }
            if (RulerPanel != null)
            {
                StartVisibleMediaTime = time - RulerPanel.VisibleDuration / 2;
                StopVisibleMediaTime = time + RulerPanel.VisibleDuration / 2;
            }
        }

        /// <summary>
        /// Measured against the recordings panel even when the event came from the ruler, so
        /// positions from both panels share one origin.
        /// </summary>
        private Point GetMousePosition()
        {
            return Mouse.GetPosition(RecordingsPanel);
        }
        private void TimelineWPF_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _oldMousePosition = GetMousePosition();
        }
        /// <summary>
        /// With the left button held, each move either drags an export-range edge or scrolls the
        /// timeline. The position is then stored so the next move uses only the new delta.
        /// </summary>
        private void TimelineWPF_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var newMousePosition = GetMousePosition();

                if (ShouldMoveSelectedRange())
                {
                    MoveSelectedRange(newMousePosition);
                }
                else
                {
                    MoveTimeLine(newMousePosition);
                }

                _oldMousePosition = newMousePosition;
            }
            else
            {
                _oldMousePosition = new Point();
            }
        }

        /// <summary>
        /// Holding Shift always moves a range. Otherwise the previous pointer position must lie
        /// between 12 and 34 pixels vertically, and its time must be within 10 pixels' worth of
        /// some export range start or stop.
        /// </summary>
        private bool ShouldMoveSelectedRange()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return true;
            }

            if (_oldMousePosition.Y < 12 || _oldMousePosition.Y > 34)
            {
                return false;
            }

            var mouseTime = MousePositionToTime(_oldMousePosition);
            // This 10-pixel tolerance is wider than the 5 pixels FindSelectedRange uses. A grab
            // between 5 and 10 pixels from an edge therefore chooses range moving, but no edge is
            // found and nothing moves.
            var interval = 10 * RecordingsPanel.OnePixelOfTime;

            if (RecordingsPanel.GetExportRanges() != null)
            {
                foreach (var range in RecordingsPanel.GetExportRanges())
                {
                    if (Math.Abs(mouseTime - range.Start) < interval)
                    {
                        return true;
                    }
                    if (Math.Abs(mouseTime - range.Stop) < interval)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the grabbed edge by the horizontal pixel delta times the time per pixel. Example:
        /// old X 100, new X 110 and 500 ms per pixel subtract -10 × 500, so the edge moves 5000
        /// later. The pixel delta is truncated to whole pixels before scaling.
        /// </summary>
        private void MoveSelectedRange(Point mouse)
        {
            var pair = FindSelectedRange(_oldMousePosition);
            if (pair.Item1 != null)
            {
                long oldStart = pair.Item1.Start;
                long oldStop = pair.Item1.Stop;

                if (pair.Item2)
                {
                    pair.Item1.Start -= (long)(_oldMousePosition.X - mouse.X) * RecordingsPanel.OnePixelOfTime;
                    StartSelectedRangeTime = pair.Item1.Start;
                }
                else
                {
                    pair.Item1.Stop -= (long)(_oldMousePosition.X - mouse.X) * RecordingsPanel.OnePixelOfTime;
                    StopSelectedRangeTime = pair.Item1.Stop;
                }

                // Reports the old and new bounds, then copies the selection into the main window's
                // search filter.
                SelectedRangeMoved?.Invoke(new Range(oldStart, oldStop), new Range(pair.Item1.Start, pair.Item1.Stop));
                ApplicationViewModel.ViewModel.MainWindow.ISearch.FilterFrom = TimeConversion.LongToDateTime(StartSelectedRangeTime);
                ApplicationViewModel.ViewModel.MainWindow.ISearch.FilterTill = TimeConversion.LongToDateTime(StopSelectedRangeTime);

                RecordingsPanel.InvalidateVisual();
                RecordingsPanel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Converts a pixel X to a time: StartVisibleMediaTime plus X times the time per pixel.
        /// </summary>
        private long MousePositionToTime(Point mouse)
        {
            return (long)(StartVisibleMediaTime + mouse.X * RecordingsPanel.OnePixelOfTime);
        }

        /// <summary>
        /// Returns the range whose edge lies within 5 pixels of the pointer, and true when that
        /// edge is the start. When several ranges match, the last one wins. Within one range, a
        /// start match takes precedence over a stop match. With no match it returns (null, false).
        /// </summary>
        private Tuple<Range, bool> FindSelectedRange(Point mouse)
        {
            var ret = new Tuple<Range, bool>(null, false);

            var mouseTime = MousePositionToTime(mouse);
            var interval = 5 * RecordingsPanel.OnePixelOfTime;

            if (RecordingsPanel.GetExportRanges() != null)
            {
                foreach (var range in RecordingsPanel.GetExportRanges())
                {
                    if (Math.Abs(mouseTime - range.Start) < interval)
                    {
                        ret = new Tuple<Range, bool>(range, true);
                    }
                    else if (Math.Abs(mouseTime - range.Stop) < interval)
                    {
                        ret = new Tuple<Range, bool>(range, false);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Works like grabbing and pulling the strip. Moving the mouse left advances the time, for
        /// example old X 200, new X 150 and 1000 ms per pixel add 50,000.
        /// </summary>
        private void MoveTimeLine(Point mouse)
        {
            long time = CurrentTargetTime;
            long max = long.MaxValue;
            if (time == 0)
            {
                time = ArchiveGridObject.FrameTime;
            }

            if (RecordingsPanel != null)
            {
                CurrentTargetTime = time + (long)(_oldMousePosition.X - mouse.X) * RecordingsPanel.OnePixelOfTime;
                // The precision sent with the seek is one pixel's worth of time, or long.MaxValue
                // when there is no panel.
                max = RecordingsPanel.OnePixelOfTime;
            }

            if (_gotoOnMouseMove)
            {
                Goto(CurrentTargetTime, max);
            }
        }

        /// <summary>
        /// Records the press position. A left press captures the mouse, so moves and the release
        /// still arrive when the pointer leaves the panel, and it selects the grid object.
        /// </summary>
        private void TimelineWPF_MouseDown(object sender, MouseEventArgs e)
        {
            _isMouseDown = true;
            _oldMousePosition = GetMousePosition();
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Mouse.Capture((System.Windows.FrameworkElement)e.OriginalSource);
                ArchiveGridObject.IsSelected = true;
            }
        }

        /// <summary>
        /// Ends the drag. With Shift held the edge receives a final move; otherwise a seek to the
        /// current target time is sent with precision long.MinValue. Capture is released only when
        /// the left button is up.
        /// </summary>
        private void TimelineWPF_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isMouseDown = false;

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                var newMousePosition = GetMousePosition();
                MoveSelectedRange(newMousePosition);
            }
            else
            {
                Goto(CurrentTargetTime, long.MinValue);
            }

            _oldMousePosition = new Point();
            
            if (e.LeftButton == MouseButtonState.Released)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// A positive delta zooms in and any other value zooms out. Marking the event handled stops
        /// the routed wheel event from reaching further handlers.
        /// </summary>
        public void TimelineWPF_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ZoomIn();
            }
            else
            {
                ZoomOut();
            }
            ZoomChanged?.Invoke(e.Delta, this);
            e.Handled = true;
        }

        /// <summary>
        /// Same zoom step as the wheel, for callers without a mouse event. A delta of 0 zooms out.
        /// </summary>
        public void Zoom(int delta)
        {
            if (delta > 0)
            {
                ZoomIn();
                
            }
            else
            {
                ZoomOut();
            }
            ZoomChanged?.Invoke(delta, this);
        }

        /// <summary>
        /// Three-call cycle. The first call sets the start, the second sets the stop and swaps them
        /// if needed, and the third clears both. Example: start 5000, then a call at 3000 yields
        /// 3000 to 5000. Between the first and second calls the panel shows a range whose stop is
        /// -1.
        /// </summary>
        private void SetSelectedRangeSimple()
        {
            if (StartSelectedRangeTime < 0)
            {
                StartSelectedRangeTime = CurrentTargetTime;
            }
            else if (StopSelectedRangeTime < 0)
            {
                StopSelectedRangeTime = CurrentTargetTime;
                if (StopSelectedRangeTime < StartSelectedRangeTime)
                {
                    var tmp = StartSelectedRangeTime;
                    StartSelectedRangeTime = StopSelectedRangeTime;
                    StopSelectedRangeTime = tmp;
                }
            }
            else
            {
                StartSelectedRangeTime = -1;
                StopSelectedRangeTime = -1;
            }

            if (RecordingsPanel != null)
            {
                if (StartSelectedRangeTime < 0 && StopSelectedRangeTime < 0)
                {
                    RecordingsPanel.SetExportRange(null);
                    return;
                }

                RecordingsPanel.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
            }
        }

        /// <summary>
        /// Ranges with Stop -1 are open ranges waiting for an end. With no ranges, this call opens
        /// one at the current time.
        /// </summary>
        private void SetSelectedRangesMultiple()
        {
            var ranges = RecordingsPanel.GetExportRanges();
            if (ranges == null || ranges.Count == 0)
            {
                StartSelectedRangeTime = CurrentTargetTime;
                StopSelectedRangeTime = -1;
                RecordingsPanel.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                RecordingsPanel.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                return;
            }

            // With one range: close it if it is open, swapping the bounds if needed. Otherwise
            // Shift opens a second range, and a plain call clears everything.
            if (ranges.Count == 1)
            {
                if (ranges[0].Stop < 0)
                {
                    StopSelectedRangeTime = CurrentTargetTime;
                    if (StopSelectedRangeTime < StartSelectedRangeTime)
                    {
                        var tmp = StartSelectedRangeTime;
                        StartSelectedRangeTime = StopSelectedRangeTime;
                        StopSelectedRangeTime = tmp;
                    }
                    RecordingsPanel.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                    return;
                }

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RecordingsPanel.AddExportRange(new Range(CurrentTargetTime, -1));
                    return;
                }

                StartSelectedRangeTime = -1;
                StopSelectedRangeTime = -1;
                RecordingsPanel.SetExportRange(null);
                return;
            }

            // With several ranges, the first open range is closed at the current time with its
            // start and stop ordered. The list is then merged through Range.Cumulate before it
            // goes back to the panel.
            bool found = false;
            foreach (var range in ranges)
            {
                if (range.Stop < 0)
                {
                    found = true;
                    if (range.Start > CurrentTargetTime)
                    {
                        range.Stop = range.Start;
                        range.Start = CurrentTargetTime;
                    }
                    else
                    {
                        range.Stop = CurrentTargetTime;
                    }
                    RecordingsPanel.SetExportRanges(Range.Cumulate(ranges, 1));
                    break;
                }
            }

            // With no open range, a range containing the current time is removed. The selection
            // bounds then follow the first remaining range. If no range contains the current time,
            // a new open range starts there.
            if (!found)
            {
                var found4Remove = ranges.Find(r => r.Start <= CurrentTargetTime && r.Stop >= CurrentTargetTime);
                if (found4Remove != null)
                {
                    ranges.Remove(found4Remove);
                    RecordingsPanel.SetExportRanges(Range.Cumulate(ranges, 1));
                    StartSelectedRangeTime = ranges[0].Start;
                    StopSelectedRangeTime = ranges[0].Stop;
                    return;
                }

                RecordingsPanel.AddExportRange(new Range(CurrentTargetTime, -1));
            }
        }

        /// <summary>
        /// A range of -1 to -1 clears the panel's export range, while the bounds are still stored
        /// as -1.
        /// </summary>
        private void SetSelectedRange(Range range)
        {
            StartSelectedRangeTime = range.Start;
            StopSelectedRangeTime = range.Stop;

            if (RecordingsPanel != null)
            {
                if (range.Start == -1 && range.Stop == -1)
                {
                    RecordingsPanel.SetExportRange(null);
                    return;
                }

                RecordingsPanel.SetExportRange(range);
            }
        }

        /// <summary>
        /// Runs on the UI thread and does nothing once the object is disposed. The media span is
        /// taken from the start of the first cumulated range and the stop of the last, so it relies
        /// on the grid object's order. CumulatedRangesChanged is raised before the panels are
        /// updated.
        /// </summary>
        private void OnMediaInfoRangesUpdated(IArchiveGridObject obj)
        {
            _dispatcherWrapper.ExecuteOnUiThread(() =>
            {
                if (_disposed)
                {
                    return;
                }

                AlarmRanges = obj.AlarmRanges.ToList();
                NormalRanges = obj.NormalRanges.ToList();
                CumulatedRanges = obj.CummulatedRanges.ToList();

                if (CumulatedRanges.Count <= 0)
                {
                    StartMediaTime = long.MinValue;
                    StopMediaTime = long.MaxValue;
                }
                else
                {
                    StartMediaTime = CumulatedRanges[0].Start;
                    StopMediaTime = CumulatedRanges[CumulatedRanges.Count - 1].Stop;
                }

                # region Bookmarks

                // Null comments are dropped, and each remaining comment is wrapped as a bookmark
                // for the recordings panel.
                Bookmarks = obj.Comments.ToList()
                    .FindAll(comment => comment != null)
                    .ConvertAll(comment => (Bookmark)new CommentBookmark(comment));

                #endregion

                CumulatedRangesChanged?.Invoke(this);

                if (RecordingsPanel != null)
                {
                    RecordingsPanel.SetRanges(NormalRanges, AlarmRanges, Bookmarks);
                }
                else
                {
                    Log.Info(nameof(OnMediaInfoRangesUpdated), $"{nameof(RecordingsPanel)} is null");
                }

                if (RulerPanel != null)
                {
                    RulerPanel.Update();
                }
                else
                {
                    Log.Info(nameof(OnMediaInfoRangesUpdated), $"{nameof(RulerPanel.Update)}");
                }
            });
        }


        /// <summary>
        /// Removes the grid object's time offset before raising GotoTime, so listeners receive the
        /// time without that offset.
        /// </summary>
        private void Goto(long time, long precision)
        {
            GotoTime?.Invoke(ArchiveGridObject.RemoveOffsetFromTime(time), this, precision);
        }


        /// <summary>
        /// Does nothing unless RemoveAvailable is set. When allowed, it clears the audio archive
        /// control with an empty id and -1.
        /// </summary>
        private void Remove()
        {
            if (RemoveAvailable)
            {
                ApplicationViewModel.ViewModel.AudioArchiveControl.SetAudio(Guid.Empty, -1);
            }
        }

        private readonly IDispatcherWrapper _dispatcherWrapper;
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
