/*
 * Binds one archive proxy's playback state to a WPF timeline panel. The constructor creates a
 * RecordingsPanelWPF, hooks its mouse events and subscribes to the proxy's range and time events.
 * Proxy_RangesUpdated and Proxy_TimeChanged move onto the UI thread and push ranges, bookmarks and
 * the current time into dependency properties, the panel and an optional thumbnail view model.
 * Mouse drags on the panel move either the timeline or an edge of an export range, and send
 * throttled Goto requests back to the proxy. Timeline times are proxy times plus
 * Proxy.OffsetCumulated, and the play, step and drag paths subtract that offset before calling the
 * proxy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using Expression = System.Linq.Expressions.Expression;
using Point = System.Windows.Point;
using Range = SolneDor.Base.Range;

namespace SolneDor.Controls
{
    /// <summary>
    /// Implements the view model interface on a DependencyObject so its properties can be bound,
    /// which ties every dependency property read and write to the dispatcher thread that created
    /// the instance.
    /// </summary>
    public class ArchiveMediaSourceViewModelImpl : DependencyObject, ArchiveMediaSourceViewModel, IDisposable
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RemoveAvailableProperty = DependencyProperty.Register("RemoveAvailable", typeof(bool), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CurrentMediaTimeProperty = DependencyProperty.Register("CurrentMediaTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0));
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(float), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((float)1));
        public static readonly DependencyProperty IsPlayForwardProperty = DependencyProperty.Register("IsPlayForward", typeof(bool), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsPlayBackwardProperty = DependencyProperty.Register("IsPlayBackward", typeof(bool), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata(false));
        /// <summary>
        /// A new instance starts in the paused state, so IsPause defaults to true while both play
        /// flags default to false.
        /// </summary>
        public static readonly DependencyProperty IsPauseProperty = DependencyProperty.Register("IsPause", typeof(bool), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata(true));
        public static readonly DependencyProperty StartMediaTimeProperty = DependencyProperty.Register("StartMediaTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0L));
        public static readonly DependencyProperty StopMediaTimeProperty = DependencyProperty.Register("StopMediaTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0L));
        /// <summary>
        /// A value of -1 marks an unset edge; SetSelectedRangeSimple tests for values below zero to
        /// decide which edge the next call fills.
        /// </summary>
        public static readonly DependencyProperty StartSelectedRangeTimeProperty = DependencyProperty.Register("StartSelectedRangeTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)-1));
        public static readonly DependencyProperty StopSelectedRangeTimeProperty = DependencyProperty.Register("StopSelectedRangeTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)-1));
        public static readonly DependencyProperty StartVisibleMediaTimeProperty = DependencyProperty.Register("StartVisibleMediaTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0L));
        public static readonly DependencyProperty StopVisibleMediaTimeProperty = DependencyProperty.Register("StopVisibleMediaTime", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0L));
        public static readonly DependencyProperty ScrollbarValueProperty = DependencyProperty.Register("ScrollbarValue", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)0L));
        public static readonly DependencyProperty RecordingsPanelWPFProperty = DependencyProperty.Register("RecordingsPanelWPF", typeof(RecordingsPanelWPF), typeof(ArchiveMediaSourceViewModelImpl));
        /// <summary>
        /// Defaults to 400 when no binding or caller sets another width.
        /// </summary>
        public static readonly DependencyProperty RecordingPanelWidthProperty = DependencyProperty.Register("RecordingPanelWidth", typeof(long), typeof(ArchiveMediaSourceViewModelImpl), new UIPropertyMetadata((long)400L));

        /// <summary>
        /// While true, time reports from the proxy no longer move the panel, the thumbnails or the
        /// media times, so a timeline being dragged is not pulled back. Mouse down, enter and move
        /// set it, and mouse up or leave clears it.
        /// </summary>
        public bool BlockTimeUpdatesFromProxy = false;
        /// <summary>
        /// Set around programmatic writes to ScrollbarValue so that OnScrollbarValueChanged, which
        /// the property descriptor calls during the write, can tell them apart from user scrolling.
        /// </summary>
        private bool BlockScrollbarUpdates = false;
        private LightweightEntity LightEntity = null;
        /// <summary>
        /// Panel-relative mouse position from the previous drag step; each step converts the X
        /// difference to it into a time delta, and it is reset to (0,0) when no button is held.
        /// </summary>
        private Point OldMousePosition = new Point();
        /// <summary>
        /// Time of the last handled drag step, or -1 when none has happened since the press, so the
        /// first step always passes the 50-unit throttle.
        /// </summary>
        private long LastMouseMove = -1;
        /// <summary>
        /// When false, drag steps only update the timeline locally and the proxy receives a Goto
        /// only on mouse up.
        /// </summary>
        private bool GotoOnMouseMove = true;

        public RelayCommand RemoveCommand { get; private set; }
        /// <summary>
        /// Setters that are not on the dispatcher thread queue the write with BeginInvoke and
        /// return at once, so the new value is not readable right after such a call; the other
        /// marshalling setters below follow the same pattern.
        /// </summary>
        public long ScrollbarValue
        {
            get { return (long)GetValue(ScrollbarValueProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => ScrollbarValue = value));
                    return;
                }

                SetValue(ScrollbarValueProperty, value);
            }
        }
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => Selected = value));
                    return;
                }

                SetValue(SelectedProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Int32.MaxValue, and MaxPlayBackwardSpeed to Int32.MinValue, meaning no limit
        /// unless SetMaxPlaybackSpeed finds device limits.
        /// </summary>
        public int MaxPlayForwardSpeed { get; private set; }
        public int MaxPlayBackwardSpeed { get; private set; }

        /// <summary>
        /// This setter and those of Speed and the play flags do not marshal, so they must be called
        /// on the dispatcher thread; WPF throws InvalidOperationException for SetValue from another
        /// thread.
        /// </summary>
        public bool RemoveAvailable
        {
            get { return (bool)GetValue(RemoveAvailableProperty); }
            set { SetValue(RemoveAvailableProperty, value); }
        }

        public long CurrentMediaTime
        {
            get
            {
                // A stored value of 0 counts as not yet set, and the raw proxy time is returned
                // instead; that fallback carries no OffsetCumulated, unlike times written by
                // Proxy_TimeChanged.
                if ((long)GetValue(CurrentMediaTimeProperty) == 0 && Proxy != null)
                {
                    return Proxy.Time;
                }

                return (long)GetValue(CurrentMediaTimeProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => { CurrentMediaTime = value; }));
                    return;
                }

                SetValue(CurrentMediaTimeProperty, value);
            }
        }
        public long StartMediaTime
        {
            get { return (long)GetValue(StartMediaTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => { StartMediaTime = value; }));
                    return;
                }

                SetValue(StartMediaTimeProperty, value);
            }
        }

        public long StopMediaTime
        {
            get { return (long)GetValue(StopMediaTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => { StopMediaTime = value; }));
                    return;
                }

                SetValue(StopMediaTimeProperty, value);
            }
        }

        public long RecordingPanelWidth
        {
            get { return (long)GetValue(RecordingPanelWidthProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => RecordingPanelWidth = value));
                    return;
                }

                SetValue(RecordingPanelWidthProperty, value);
            }
        }

        public long StartVisibleMediaTime
        {
            get { return (long)GetValue(StartVisibleMediaTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => StartVisibleMediaTime = value));
                    return;
                }

                SetValue(StartVisibleMediaTimeProperty, value);
            }
        }

        public long StopVisibleMediaTime
        {
            get { return (long)GetValue(StopVisibleMediaTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => StopVisibleMediaTime = value));
                    return;
                }

                SetValue(StopVisibleMediaTimeProperty, value);
            }
        }

        public long StartSelectedRangeTime
        {
            get { return (long)GetValue(StartSelectedRangeTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => StartSelectedRangeTime = value));
                    return;
                }

                SetValue(StartSelectedRangeTimeProperty, value);
            }
        }

        public long StopSelectedRangeTime
        {
            get { return (long)GetValue(StopSelectedRangeTimeProperty); }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(() => StopSelectedRangeTime = value));
                    return;
                }

                SetValue(StopSelectedRangeTimeProperty, value);
            }
        }

        public float Speed
        {
            get { return (float)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public bool IsPlayForward
        {
            get { return (bool)GetValue(IsPlayForwardProperty); }
            set { SetValue(IsPlayForwardProperty, value); }
        }

        public bool IsPlayBackward
        {
            get { return (bool)GetValue(IsPlayBackwardProperty); }
            set { SetValue(IsPlayBackwardProperty, value); }
        }


        public bool IsPause
        {
            get { return (bool)GetValue(IsPauseProperty); }
            set { SetValue(IsPauseProperty, value); }
        }


        /// <summary>
        /// Null when the installation or the camera's lightweight entity could not be found in the
        /// constructor.
        /// </summary>
        public LightweightEntity Entity
        {
            get { return LightEntity; }
        }


        public RecordingsPanelWPF RecordingsPanelWPF
        {
            get { return (RecordingsPanelWPF)GetValue(RecordingsPanelWPFProperty); }
            set { SetValue(RecordingsPanelWPFProperty, value); }
        }

        public ThumbNailPanelViewModel ThumbNailPanelViewModel { get; set; }
        public ArchiveProxy Proxy { get; set; }
        public long AbsoluteStartTime { get; set; }
        public long AbsoluteEndTime { get; set; }


        /// <summary>
        /// These lists are replaced, not modified, each time Proxy_RangesUpdated runs, so a caller
        /// holding an older list keeps stale data.
        /// </summary>
        public List<Range> NormalRanges { get; private set; }
        public List<Range> AlarmRanges { get; private set; }
        public List<Range> CumulatedRanges { get; private set; }
        public List<Bookmark> Bookmarks { get; private set; }

        /// <summary>
        /// Order matters here: the speed and mouse-move settings read the proxy before anything
        /// else, the panel must exist before its events are hooked, and the ranges handler runs
        /// only after Proxy and the lists are assigned.
        /// </summary>
        public ArchiveMediaSourceViewModelImpl(ArchiveProxy proxy)
        {
            // Unlimited defaults, replaced by SetMaxPlaybackSpeed when the device reports at least
            // two supported speeds.
            MaxPlayForwardSpeed = Int32.MaxValue;
            MaxPlayBackwardSpeed = Int32.MinValue;
            SetMaxPlaybackSpeed(proxy);
            SetMouseMoveHandlingForSlowDevices(proxy);

            RecordingsPanelWPF = new RecordingsPanelWPF();

            // For this product the panel starts at the proxy time shifted into timeline time by
            // OffsetCumulated; both branches show a four-hour window, 14,400,000 ms.
            if (ProductInfo.CurrentProduct == Product.SolneDor3Cayuga)
            {
                RecordingsPanelWPF.CurrentTime = proxy.Time + proxy.OffsetCumulated;
                RecordingsPanelWPF.VisibleDuration = (long) TimeSpan.FromHours(4).TotalMilliseconds;
            }
            else
            {
                // Falls back to the current clock when there is no proxy or its time is still 0.
                long time = TimeConversion.NowAsLong;
                if (proxy != null && proxy.Time != 0)
                {
                    time = proxy.Time;
                }

                RecordingsPanelWPF.CurrentTime = time;
                RecordingsPanelWPF.VisibleDuration = (long)TimeSpan.FromHours(4).TotalMilliseconds;
            }

            RecordingsPanelWPF.MouseEnter += TimelineWPF_MouseEnter;
            RecordingsPanelWPF.MouseEnter += TimelineWPF_MouseLeave;
            RecordingsPanelWPF.MouseDown += TimelineWPF_MouseDown;
            RecordingsPanelWPF.MouseMove += TimelineWPF_MouseMove;
            RecordingsPanelWPF.MouseUp += TimelineWPF_MouseUp;
            RecordingsPanelWPF.MouseWheel += TimelineWPF_MouseWheel;
            RecordingsPanelWPF.IsVisibleChanged += TimelineWPF_IsVisibleChanged;

            // The entity lookup feeds both Entity and the audio check that decides
            // RemoveAvailable.
            InstallationFacade inst = InstallationManager.GetInstance().GetInstallation(proxy.InstallationID);
            if (inst != null)
            {
                LightEntity = inst.EntityAgent.GetLightweightEntity(proxy.CameraID);
            }

            Proxy = proxy;
            // Removing before adding keeps the handler from being attached twice to the same proxy
            // event.
            Proxy.OnRangesUpdated -= Proxy_RangesUpdated;
            Proxy.OnRangesUpdated += Proxy_RangesUpdated;

            Proxy.TimeChanged -= Proxy_TimeChanged;
            Proxy.TimeChanged += Proxy_TimeChanged;

            NormalRanges = new List<Range>();
            AlarmRanges = new List<Range>();
            CumulatedRanges = new List<Range>();
            Bookmarks = new List<Bookmark>();

            //DataBinding needed to store changes of Selected and Speed and update for all Dockpanels
            OnSelectedChangeddpd = DependencyPropertyDescriptor.FromProperty(SelectedProperty, typeof(ArchiveMediaSourceViewModelImpl));
            if (OnSelectedChangeddpd != null)
            {
                OnSelectedChangeddpd.AddValueChanged(this, OnSelectedChanged);
            }

            OnSpeedChangeddpd = DependencyPropertyDescriptor.FromProperty(SpeedProperty, typeof(ArchiveMediaSourceViewModelImpl));
            if (OnSpeedChangeddpd != null)
            {
                OnSpeedChangeddpd.AddValueChanged(this, OnSpeedChanged);
            }

            OnScrollbarValueChangeddpd = DependencyPropertyDescriptor.FromProperty(ScrollbarValueProperty, typeof(ArchiveMediaSourceViewModelImpl));
            if (OnScrollbarValueChangeddpd != null)
            {
                OnScrollbarValueChangeddpd.AddValueChanged(this, OnScrollbarValueChanged);
            }

            // Fills ranges, media bounds and bookmarks at once from the proxy's current state
            // instead of waiting for its first update event.
            Proxy_RangesUpdated(Proxy);
            bool isAudioSource = false;

            if (inst != null && LightEntity != null)
            {
                isAudioSource = inst.IsEqualOrSubtypeOf(EntityType.AUDIO_SOURCE, LightEntity.Type);
            }

            // Remove only acts when RemoveAvailable is true, which is set below only for entities
            // whose type is an audio source or a subtype of it.
            RemoveCommand = new RelayCommand(obj => Remove());

            if (LightEntity != null && isAudioSource)
            {
                RemoveAvailable = true;
            }
        }

        /// <summary>
        /// Any visibility change, shown or hidden, asks the proxy to reload its ranges.
        /// </summary>
        void TimelineWPF_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Proxy != null)
            {
                Proxy.BeginUpdateRanges();
            }
        }

        /// <summary>
        /// Devices in the ANALYSIS_JET group get no Goto requests while the timeline is dragged;
        /// MouseUp still sends one for the final position.
        /// </summary>
        private void SetMouseMoveHandlingForSlowDevices(ArchiveProxy proxy)
        {
            if (proxy != null && proxy.DeviceDefinition != null && proxy.DeviceDefinition.DeviceGroupMemberships != null && proxy.DeviceDefinition.DeviceGroupMemberships.Contains(DeviceGroups.ANALYSIS_JET))
            {
                GotoOnMouseMove = false;
            }
        }

        /// <summary>
        /// Entry 0 holds the backward limit and entry 1 the forward limit; the cast applies before
        /// the division, so the integer division truncates, e.g. 16000 becomes 16 and 1500 becomes
        /// 1.
        /// </summary>
        private void SetMaxPlaybackSpeed(ArchiveProxy proxy)
        {
            if (proxy != null && proxy.DeviceDefinition != null && proxy.DeviceDefinition.DeviceGroupMemberships != null && proxy.DeviceDefinition.ArchiveLimitations != null && proxy.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds != null && proxy.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds.Count >= 2)
            {
                MaxPlayBackwardSpeed = (int)proxy.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds[0] / 1000;
                MaxPlayForwardSpeed = (int)proxy.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds[1] / 1000;
            }
        }
        


        /// <summary>
        /// Calling it twice is harmless because of the Disposed flag; Proxy_TimeChanged and
        /// Proxy_RangesUpdated also test that flag because dispatcher calls queued before disposal
        /// can still run afterwards.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            if (ThumbNailPanelViewModel != null)
            {
                ThumbNailPanelViewModel.Dispose();
                ThumbNailPanelViewModel = null;
            }

            if (Proxy != null)
            {
                Proxy.OnRangesUpdated -= Proxy_RangesUpdated;
                Proxy.TimeChanged -= Proxy_TimeChanged;
                
            }

            if (RecordingsPanelWPF != null)
            {
                RecordingsPanelWPF.MouseEnter -= TimelineWPF_MouseEnter;
                RecordingsPanelWPF.MouseEnter -= TimelineWPF_MouseLeave;
                RecordingsPanelWPF.MouseDown -= TimelineWPF_MouseDown;
                RecordingsPanelWPF.MouseMove -= TimelineWPF_MouseMove;
                RecordingsPanelWPF.MouseUp -= TimelineWPF_MouseUp;
                RecordingsPanelWPF.MouseWheel -= TimelineWPF_MouseWheel;
                RecordingsPanelWPF.IsVisibleChanged -= TimelineWPF_IsVisibleChanged;
                // The panel is collapsed and dropped, so later calls guarded by a null check on
                // RecordingsPanelWPF skip it; ZoomIn, ZoomOut and SetSelectedRangesMultiple do not
                // check for null.
                RecordingsPanelWPF.Visibility = Visibility.Collapsed;
                RecordingsPanelWPF = null;
            }

            if (OnSelectedChangeddpd != null)
            {
                OnSelectedChangeddpd.RemoveValueChanged(this, OnSelectedChanged);
            }

            if (OnSpeedChangeddpd != null)
            {
                OnSpeedChangeddpd.RemoveValueChanged(this, OnSpeedChanged);
            }

            if (OnScrollbarValueChangeddpd != null)
            {
                OnScrollbarValueChangeddpd.RemoveValueChanged(this, OnScrollbarValueChanged);
            }

            Disposed = true;
        }
        

        /// <summary>
        /// Raised by MoveSelectedRange with the edge values before and after the move, as two new
        /// Range objects.
        /// </summary>
        public event Action<Range, Range> SelectedRangeMoved;

        private void Remove()
        {
            if (RemoveAvailable == true)
            {
                ApplicationViewModel.ViewModel.AudioArchiveControl.SetAudio(Guid.Empty, -1);
            }
        }

        private DependencyPropertyDescriptor OnSelectedChangeddpd;
        private DependencyPropertyDescriptor OnSpeedChangeddpd;
        private DependencyPropertyDescriptor OnScrollbarValueChangeddpd;

        /// <summary>
        /// Runs synchronously from SetValue of ScrollbarValue, so the flag set around the writes in
        /// Proxy_TimeChanged and Proxy_RangesUpdated is still true when it is read.
        /// </summary>
        private void OnScrollbarValueChanged(object sender, EventArgs args)
        {
            if (!BlockScrollbarUpdates == true)
            {
                Log.Debug("OnScrollbarValueChanged", "Goto triggered");
            }
        }

        /// <summary>
        /// Re-enters itself through BeginInvoke when raised on another thread, so all work below
        /// runs on the dispatcher thread in queue order.
        /// </summary>
        void Proxy_TimeChanged(ArchiveGridObject sender, long time)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<ArchiveGridObject, long>(Proxy_TimeChanged), sender, time);
                return;
            }
            
            if (Disposed)
            {
                return;
            }

            BlockScrollbarUpdates = true;
            
            // Converts proxy time to timeline time; e.g. proxy time 1,000,000 with OffsetCumulated
            // 50,000 puts the scrollbar at 1,050,000. The scrollbar follows the proxy even during
            // a drag.
            ScrollbarValue = time + Proxy.OffsetCumulated;

            // During a drag the timeline keeps the user's position instead of the proxy's.
            if (!BlockTimeUpdatesFromProxy)
            {
                if (RecordingsPanelWPF != null)
                {
                    RecordingsPanelWPF.CurrentTime = time + Proxy.OffsetCumulated;
                }
                else
                {
                    Log.Info("Proxy_TimeChanged", "RecordingPanelWPF is null");
                }

                if(ThumbNailPanelViewModel != null)
                {
                    ThumbNailPanelViewModel.CurrentTime = time + Proxy.OffsetCumulated;
                }

                UpdateMediaTimes(time + Proxy.OffsetCumulated);
            }
            BlockScrollbarUpdates = false;
            // Listeners get the sender and the unshifted proxy time, not the offset timeline time.
            if (TimeChanged != null)
            {
                TimeChanged(sender, time);
            }



        }

        public void SetTime(long time)
        {
            SetTime(time, false);
        }

        /// <summary>
        /// Clamps only against bounds that are greater than zero; e.g. with AbsoluteStartTime 1000
        /// and AbsoluteEndTime 0, time 500 becomes 1000 and no upper clamp applies. ommitChecks
        /// skips both clamps.
        /// </summary>
        public void SetTime(long time, bool ommitChecks)
        {
            if (!ommitChecks)
            {
                if (AbsoluteStartTime > 0 && time < AbsoluteStartTime)
                {
                    time = AbsoluteStartTime;
                }


                if (AbsoluteEndTime > 0 && time > AbsoluteEndTime)
                {
                    time = AbsoluteEndTime;
                }
            }

            // The thumbnails are updated only when the panel time actually changes, while the
            // media times are always recomputed.
            if (RecordingsPanelWPF != null && RecordingsPanelWPF.CurrentTime != time)
            {
                RecordingsPanelWPF.CurrentTime = time;
                if (ThumbNailPanelViewModel != null)
                {
                    ThumbNailPanelViewModel.CurrentTime = time;
                }
            }
            UpdateMediaTimes(time);
        }

        /// <summary>
        /// Refreshes the current time and optionally the limts of the td window
        /// </summary>
        public void UpdateMediaTimes(long time)
        {
            // Centres the visible window on the time; with a four-hour VisibleDuration of
            // 14,400,000 and time T, the window runs from T - 7,200,000 to T + 7,200,000.
            CurrentMediaTime = time;
            if (RecordingsPanelWPF != null)
            {
                StartVisibleMediaTime = time - RecordingsPanelWPF.VisibleDuration / 2;
                StopVisibleMediaTime = time + RecordingsPanelWPF.VisibleDuration / 2;
            }

        }

        private Point GetMousePosition()
        {
            return Mouse.GetPosition(RecordingsPanelWPF);
        }

        /// <summary>
        /// Resets the drag baseline so that a drag entering with the button held measures its first
        /// delta from the entry point.
        /// </summary>
        private void TimelineWPF_MouseEnter(object sender, MouseEventArgs e)
        {
            LastMouseMove = -1;
            OldMousePosition = GetMousePosition();
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                BlockTimeUpdatesFromProxy = true;
            }
        }

        private void TimelineWPF_MouseLeave(object sender, MouseEventArgs e)
        {
            BlockTimeUpdatesFromProxy = false;
        }
        
        /// <summary>
        /// Each pressed-button step either drags an export range edge or scrolls the timeline, and
        /// then stores the position and time used as baseline and throttle for the next step.
        /// </summary>
        private void TimelineWPF_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                BlockTimeUpdatesFromProxy = true;

                Point newMousePosition = GetMousePosition();

                if (ShouldMoveSelectedRange(newMousePosition) == true)
                {
                    MoveSelectedRange(newMousePosition);
                }
                else
                {
                    MoveTimeLine(newMousePosition);
                }

                LastMouseMove = TimeConversion.NowAsLong;
                OldMousePosition = newMousePosition;
               
            }
            else
            {
                LastMouseMove = -1;
                OldMousePosition = new Point();
            }
        }

        /// <summary>
        /// Shift always selects range dragging. Otherwise the press must lie in the vertical band
        /// 12 to 34 of the panel and within 10 pixels worth of time of any export range start or
        /// stop. It tests the previous position, which is where the drag step began.
        /// </summary>
        private bool ShouldMoveSelectedRange(Point mouse)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) )
            {
                return true;
            }

            if (OldMousePosition.Y < 12 || OldMousePosition.Y > 34)
            {
                return false;
            }

            long positionForClick = MousePositionToTime(OldMousePosition);
            // OnePixelOfTime converts pixels to time; e.g. at 1000 per pixel the snap distance is
            // 10,000.
            long timeSnap = RecordingsPanelWPF.OnePixelOfTime * 10;
            if (RecordingsPanelWPF.GetExportRanges() != null)
            {
                foreach (Range exportRange in RecordingsPanelWPF.GetExportRanges())
                {
                    if (Math.Abs(positionForClick - exportRange.Start) < timeSnap)
                    {
                        return true;
                    }

                    if (Math.Abs(positionForClick - exportRange.Stop) < timeSnap)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the edge found at the previous mouse position by the horizontal movement in time;
        /// e.g. from X 200 to X 210 at 1000 per pixel the edge gains 10,000. The cast truncates the
        /// pixel difference, so moves under one pixel change nothing.
        /// </summary>
        private void MoveSelectedRange(Point mouse)
        {
            Tuple<Range, bool> movedRange = FindSelectedRange(OldMousePosition);
            if (movedRange.Item1 != null)
            {
                long oldStart = movedRange.Item1.Start;
                long oldStop = movedRange.Item1.Stop;

                // Item2 true means the start edge was hit; the range object from the panel is
                // changed in place, and only the matching selected-range property is updated.
                if (movedRange.Item2)
                {
                    movedRange.Item1.Start -= (long)(OldMousePosition.X - mouse.X) * RecordingsPanelWPF.OnePixelOfTime;
                    StartSelectedRangeTime = movedRange.Item1.Start;
                }
                else
                {
                    movedRange.Item1.Stop -= (long)(OldMousePosition.X - mouse.X) * RecordingsPanelWPF.OnePixelOfTime;
                    StopSelectedRangeTime = movedRange.Item1.Stop;
                }

                if (SelectedRangeMoved != null)
                {
                    SelectedRangeMoved(new Range(oldStart, oldStop), new Range(movedRange.Item1.Start, movedRange.Item1.Stop));
                }

                // Copies the selection bounds into the main window search filter so the filter
                // follows the dragged range.
                ApplicationViewModel.ViewModel.MainWindow.ISearch.FilterFrom = StartSelectedRangeTime.LongToDateTime();
                ApplicationViewModel.ViewModel.MainWindow.ISearch.FilterTill = StopSelectedRangeTime.LongToDateTime();

                // Throttles redraw and Goto to steps more than 50 after the previous handled one;
                // the -1 reset after mouse down makes the first step always pass.
                if (TimeConversion.NowAsLong - LastMouseMove > 50)
                {
                    RecordingsPanelWPF.InvalidateVisual();

                    if (GotoOnMouseMove == true)
                    {
                        Goto(CurrentMediaTime - Proxy.OffsetCumulated);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a panel X coordinate to timeline time from the visible window start; e.g.
        /// StartVisibleMediaTime 1,000,000, X 50 and 200 per pixel give 1,010,000.
        /// </summary>
        private long MousePositionToTime(Point mouse)
        {
            return (long)(StartVisibleMediaTime + mouse.X * RecordingsPanelWPF.OnePixelOfTime);
        }

        /// <summary>
        /// Returns (null, false) when no edge is within five pixels worth of time. When several
        /// ranges match, the last one in the list wins, and within one range the start edge beats
        /// the stop edge.
        /// </summary>
        private Tuple<Range, bool> FindSelectedRange(Point mouse)
        {
            Tuple<Range, bool> result = new Tuple<Range, bool>(null, false);

            long positionForClick = MousePositionToTime(mouse);
            long timeSnap = RecordingsPanelWPF.OnePixelOfTime * 5;
            if (RecordingsPanelWPF.GetExportRanges() != null)
            {
                foreach (Range exportRange in RecordingsPanelWPF.GetExportRanges())
                {
                    if (Math.Abs(positionForClick - exportRange.Start) < timeSnap)
                    {
                        result = new Tuple<Range, bool>(exportRange, true);
                    }
                    else if (Math.Abs(positionForClick - exportRange.Stop) < timeSnap)
                    {
                        result = new Tuple<Range, bool>(exportRange, false);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Dragging moves time opposite to the mouse, like pulling a tape: from X 200 to X 190 at
        /// 500 per pixel adds 5000 to the current time.
        /// </summary>
        private void MoveTimeLine(Point mouse)
        {
            long currentMediaTime = CurrentMediaTime;

            // A current time of 0 is treated as unset and replaced by the proxy time shifted into
            // timeline time.
            if (currentMediaTime == 0)
            {
                currentMediaTime = Proxy.Time + Proxy.OffsetCumulated;
            }

            if (RecordingsPanelWPF != null)
            {
                SetTime(currentMediaTime + ((long)(OldMousePosition.X - mouse.X)) * RecordingsPanelWPF.OnePixelOfTime);
            }
            
            if (TimeChangedByUI != null)
            {
                TimeChangedByUI(this, BlockTimeUpdatesFromProxy);
            }
            
            long now = TimeConversion.NowAsLong;
            // The Goto uses the time read at the start of this step, shifted back into proxy time,
            // and is rate-limited by the same 50-unit throttle as range moves.
            if (GotoOnMouseMove == true && now - LastMouseMove > 50)
            {
                Goto(currentMediaTime - Proxy.OffsetCumulated);
            }
        }

        private void TimelineWPF_MouseDown(object sender, MouseEventArgs e)
        {
            LastMouseMove = -1;
            OldMousePosition = GetMousePosition();

            // Capturing the element keeps move and up events coming even when the pointer leaves
            // the panel during the drag.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //Capture Pressed Mouse before Moving
                System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)e.OriginalSource;
                Mouse.Capture(element);
                BlockTimeUpdatesFromProxy = true;
                Proxy.IsSelected = true;
            }
        }

        /// <summary>
        /// On release the final position is always sent to the proxy, with no throttle, so the last
        /// drag step is never lost; a shift release instead applies one more range move.
        /// </summary>
        private void TimelineWPF_MouseUp(object sender, MouseButtonEventArgs e)
        {
            LastMouseMove = -1;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) )
            {
                //force request of previous frames
                Point newMousePosition = GetMousePosition();
                MoveSelectedRange(newMousePosition);
            }
            else
            {
                //force request of previous frames
                SetTime(CurrentMediaTime);
                if (TimeChangedByUI != null)
                {
                    TimeChangedByUI(this, false);
                }
                Goto(CurrentMediaTime - Proxy.OffsetCumulated);
            }
            OldMousePosition = new Point();

            //Mouse is MouseUp, we released the CaptureMouse
            if (e.LeftButton == MouseButtonState.Released)
            {
                BlockTimeUpdatesFromProxy = false;
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Wheel up zooms in and wheel down or zero zooms out; the event is marked handled so
        /// surrounding scroll viewers do not scroll as well.
        /// </summary>
        public void TimelineWPF_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ZoomIn();
            }
            else
            {
                ZoomOut();
            }
            if (ZoomChanged != null)
            {
                ZoomChanged(e.Delta, this);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same zoom step as the wheel handler for callers without a mouse event; ZoomChanged lets
        /// other views follow with the same delta.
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
            if (ZoomChanged != null)
            {
                ZoomChanged(delta, this);
            }
        }
        /// <summary>
        /// Clamps into the absolute bounds with Math.Min applied last, so if AbsoluteEndTime is
        /// below AbsoluteStartTime the end bound wins.
        /// </summary>
        protected long GetValidTime(long time)
        {
            return Math.Min(Math.Max(time, AbsoluteStartTime), AbsoluteEndTime);
        }

        /// <summary>
        /// One product keeps a list of export ranges; all others keep a single range.
        /// </summary>
        public void SetSelectedRange()
        {
            if(ProductInfo.CurrentProduct == Product.SolneDor3Cayuga)
            {
                SetSelectedRangesMultiple();
                return;
            }

            SetSelectedRangeSimple();
        }

        /// <summary>
        /// Each call advances a three-step cycle: set start, then set stop, swapping if it lies
        /// before the start, then clear both. E.g. calls at times 500, 200, and any time give
        /// 500/-1, then 200/500, then -1/-1.
        /// </summary>
        public void SetSelectedRangeSimple()
        {
            if (StartSelectedRangeTime < 0)
            {
                StartSelectedRangeTime = CurrentMediaTime;
            }
            else if (StopSelectedRangeTime < 0)
            {
                StopSelectedRangeTime = CurrentMediaTime;
                if (StopSelectedRangeTime < StartSelectedRangeTime)
                {
                    long helper = StartSelectedRangeTime;
                    StartSelectedRangeTime = StopSelectedRangeTime;
                    StopSelectedRangeTime = helper;
                }
            }
            else
            {
                StartSelectedRangeTime = -1;
                StopSelectedRangeTime = -1;
            }

            if (RecordingsPanelWPF != null)
            {
                // The panel range is removed only when both edges are unset; a range with just a
                // start is passed on with a stop of -1.
                if (StartSelectedRangeTime < 0 && StopSelectedRangeTime < 0)
                {
                    RecordingsPanelWPF.SetExportRange(null);
                }
                else
                {
                    RecordingsPanelWPF.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                }
            }
        }
        /// <summary>
        /// Works on the panel's range list: an empty list starts a range open at the current time,
        /// a single open range gets its stop, and a single complete range is either kept with a new
        /// open range added when shift is held or cleared otherwise.
        /// </summary>
        public void SetSelectedRangesMultiple()
        {
            List<Range> ranges = RecordingsPanelWPF.GetExportRanges();
            if (ranges == null || ranges.Count == 0)
            {
                StartSelectedRangeTime = CurrentMediaTime;
                StopSelectedRangeTime = -1;
                RecordingsPanelWPF.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                return;
            }
            if (ranges.Count == 1)
            {
                //If there already is a maybe incomplete range, start with defining the stop
                if (ranges[0].Stop < 0)
                {
                    StopSelectedRangeTime = CurrentMediaTime;
                    if(StopSelectedRangeTime < StartSelectedRangeTime)
                    {
                        long helper = StartSelectedRangeTime;
                        StartSelectedRangeTime = StopSelectedRangeTime;
                        StopSelectedRangeTime = helper;
                    }
                    RecordingsPanelWPF.SetExportRange(new Range(StartSelectedRangeTime, StopSelectedRangeTime));
                    return;
                }
                //Otherwise a completed range exists and we wish to add another range when shift is pressed
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RecordingsPanelWPF.AddExportRange(new Range(CurrentMediaTime, -1));
                }
                else//or delete any ranges when shift is not pressed.
                {
                    StartSelectedRangeTime = -1;
                    StopSelectedRangeTime = -1;
                    RecordingsPanelWPF.SetExportRange(null);
                }
                return;
            }
            // With several ranges, the first open one, stop below 0, is closed at the current time
            // with its edges ordered, and the list is merged by Range.Cumulate before going back
            // to the panel.
            bool exists = false;
            foreach (Range r in ranges)
            {
                //If there already is a maybe incomplete range, start with defining the stop
                if(r.Stop < 0)
                {
                    exists = true;
                    if(r.Start > CurrentMediaTime)
                    {
                        r.Stop = r.Start;
                        r.Start = CurrentMediaTime;
                    }
                    else
                    {
                        r.Stop = CurrentMediaTime;
                    }
                    RecordingsPanelWPF.SetExportRanges(Range.Cumulate(ranges, 1));
                    break;
                }
            }

            //Otherwise a completed range exists and we wish to add another range when shift is pressed
            if (!exists)
            {
                // With no open range, a click inside an existing range removes it, otherwise a new
                // open range starts here; e.g. ranges 100-200 and 300-400 with current time 150
                // leave only 300-400.
                Range rangeToRemove = ranges.Find(r => r.Start <= CurrentMediaTime && r.Stop >= CurrentMediaTime);
                if (rangeToRemove != null)
                {
                    ranges.Remove(rangeToRemove);
                    RecordingsPanelWPF.SetExportRanges(Range.Cumulate(ranges, 1));
                    // After removal the selection properties mirror the first remaining range; the
                    // list here held at least two, so one remains.
                    StartSelectedRangeTime = ranges[0].Start;
                    StopSelectedRangeTime = ranges[0].Stop;
                
                }
                else
                    RecordingsPanelWPF.AddExportRange(new Range(CurrentMediaTime, -1));
            }
        }
        /// <summary>
        /// Passing -1 for both edges clears the selection.
        /// </summary>
        public void SetSelectedRange(long from, long till)
        {
            SetSelectedRange(new SolneDor.Base.Range(from, till));
        }

        /// <summary>
        /// Only -1 for both edges clears the panel; any other pair, including a single -1 edge, is
        /// set as is.
        /// </summary>
        public void SetSelectedRange(SolneDor.Base.Range range)
        {
            StartSelectedRangeTime = range.Start;
            StopSelectedRangeTime = range.Stop;
            if (RecordingsPanelWPF != null)
            {
                if (range.Start == -1 && range.Stop == -1)
                {
                    RecordingsPanelWPF.SetExportRange(null);
                }
                else
                {
                    RecordingsPanelWPF.SetExportRange(range);
                }
            }
        }

        /// <summary>
        /// Clears first, then the first range sets the selection properties and the panel range,
        /// and each further range is only added to the panel. An empty sequence leaves everything
        /// cleared.
        /// </summary>
        public void SetSelectedRanges(IEnumerable<Range> ranges)
        {
            if (RecordingsPanelWPF == null)
            {
                return;
            }

            RecordingsPanelWPF.SetExportRange(null);
            StartSelectedRangeTime = -1;
            StopSelectedRangeTime = -1;
            bool first = true;
            foreach (Range r in ranges)
            {
                if (first)
                {
                    SetSelectedRange(r);
                    first = false;
                }
                else
                {
                    RecordingsPanelWPF.AddExportRange(r);
                }

            }
            
        }

        public RecordingsPanelWPF RecordingsPanel
        {
            get { return RecordingsPanelWPF; }
        }

        /// <summary>
        /// Halves the visible duration down to a floor of 15,000; e.g. 4 h becomes 2 h, and 20,000
        /// becomes 15,000. SetTime then re-centres the window around the current time.
        /// </summary>
        public void ZoomIn()
        {

            long visibleDuration = Math.Max(15 * 1000, RecordingsPanelWPF.VisibleDuration / 2);
            if (RecordingsPanelWPF.VisibleDuration != visibleDuration)
            {
                RecordingsPanelWPF.VisibleDuration = visibleDuration;
                if (ThumbNailPanelViewModel != null)
                {
                    ThumbNailPanelViewModel.VisibleDuration = visibleDuration;
                    RecordingsPanelWPF.SetRanges(NormalRanges, AlarmRanges, Bookmarks);
                }
            }

            SetTime(CurrentMediaTime);
        }

        public void ZoomOut()
        {
            // Doubles the visible duration but caps it at half the recorded span, and never caps
            // below four hours; e.g. a 24 h span with 8 h visible gives min(12 h, 16 h) = 12 h.
            long visibleDuration = Math.Min(Math.Max((StopMediaTime - StartMediaTime) / 2, ((long)TimeSpan.FromHours(4).TotalMilliseconds)), RecordingsPanelWPF.VisibleDuration * 2);
            if (RecordingsPanelWPF.VisibleDuration != visibleDuration)
            {
                RecordingsPanelWPF.VisibleDuration = visibleDuration;
                if (ThumbNailPanelViewModel != null)
                {
                    ThumbNailPanelViewModel.VisibleDuration = visibleDuration;
                }
            }

            SetTime(CurrentMediaTime);
        }


        public event Action<int, ArchiveMediaSourceViewModel> ZoomChanged;
        public event Action<ArchiveMediaSourceViewModel, bool> TimeChangedByUI;
        public event Action<ArchiveGridObject, long> TimeChanged;
        public event Action<ArchiveMediaSourceViewModel> NormalRangesChanged;
        public event Action<ArchiveMediaSourceViewModel> AlarmRangesChanged;
        public event Action<ArchiveMediaSourceViewModel> CumulatedRangesChanged;
        public event Action<ArchiveMediaSourceViewModel> BookmarksChanged;

        bool Disposed = false;
        private void Proxy_RangesUpdated(ArchiveMediaInfo obj)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<ArchiveMediaInfo>(Proxy_RangesUpdated), obj);
                return;
            }

            if (Disposed)
            {
                return;
            }
            
            // With restrictions set on the proxy, each range list is filtered through them.
            if (Proxy.HasRestrictions)
            {
                AlarmRanges = obj.GetAlarmRanges(Proxy.Restrictions);
                NormalRanges = obj.GetNormalRanges(Proxy.Restrictions);
                CumulatedRanges = obj.GetCumulatedRanges(Proxy.Restrictions);
            }
            else
            {
                AlarmRanges = obj.GetAlarmRanges();
                NormalRanges = obj.GetNormalRanges();
                CumulatedRanges = obj.GetCumulatedRanges();
            }

            // The media bounds come from the first cumulated range's start and the last one's
            // stop; with no ranges they are opened to the full long range and the scrollbar is
            // parked at Int64.MaxValue.
            if (CumulatedRanges.Count > 0)
            {
                StartMediaTime = CumulatedRanges[0].Start;
                StopMediaTime = CumulatedRanges[CumulatedRanges.Count - 1].Stop;

                BlockScrollbarUpdates = true;
                ScrollbarValue = Proxy.Time + Proxy.OffsetCumulated;
                BlockScrollbarUpdates = false;
            }
            else
            {
                StartMediaTime = Int64.MinValue;
                StopMediaTime = Int64.MaxValue;

                BlockScrollbarUpdates = true;
                ScrollbarValue = Int64.MaxValue;
                BlockScrollbarUpdates = false;
            }

            // Skips null comments and wraps each remaining comment as a CommentBookmark.
            Bookmarks = obj.Comments.FindAll(comment => comment != null).ConvertAll(comment => (Bookmark)new CommentBookmark(comment));

            // inform listeners
            if (AlarmRangesChanged != null)
            {
                AlarmRangesChanged(this);
            }

            if (NormalRangesChanged != null)
            {
                NormalRangesChanged(this);
            }

            if (CumulatedRangesChanged != null)
            {
                CumulatedRangesChanged(this);
            }

            if (BookmarksChanged != null)
            {
                BookmarksChanged(this);
            }
            
            if (RecordingsPanelWPF != null)
            {
                RecordingsPanelWPF.SetRanges(NormalRanges, AlarmRanges, Bookmarks);
            }
            else
            {
                Log.Info("Proxy_RangesUpdated", "RecordingsPanelWPF is null");
            }

            if (ThumbNailPanelViewModel != null)
            {
                ThumbNailPanelViewModel.UpdateCumulatedRanges(CumulatedRanges);
            }

        }

        private void OnSelectedChanged(object sender, EventArgs e)
        {
        }

        private void OnSpeedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On the dispatcher thread the call re-runs itself on a pool task so the proxy call does
        /// not block the UI; the pool thread fails CheckAccess and reaches the proxy. The play,
        /// step and Goto methods below use the same pattern.
        /// </summary>
        public void Pause()
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.Pause());
                return;
            }
            Proxy.Pause();
        }

        public void PlayForward()
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.PlayForward());
                return;
            }
            // Forces the proxy speed positive before playing, keeping its magnitude; PlayBackward
            // forces it negative the same way.
            if (Proxy.Speed < 0)
            {
                Proxy.Speed = -Proxy.Speed;
            }

            // Reads CurrentMediaTime synchronously back on the dispatcher thread, because this
            // code runs on a pool thread and may not touch the dependency property directly, then
            // shifts it into proxy time.
            Proxy.Play((long)Dispatcher.Invoke(new Func<long>(() => CurrentMediaTime)) - Proxy.OffsetCumulated);
        }

        public void SingleStepForward()
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.SingleStepForward());
                return;
            }
            // Steps forward from one past the current time in montage mode, converted to proxy
            // time; the backward step starts from the current time itself.
            Proxy.Goto(GotoMode.MONTAGE_FORWARD, (long)Dispatcher.Invoke(new Func<long>(() => CurrentMediaTime)) + (1) - Proxy.OffsetCumulated);
        }

        public void PlayBackward()
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.PlayBackward());
                return;
            }
            if (Proxy.Speed > 0)
            {
                Proxy.Speed = -Proxy.Speed;
            }

            Proxy.Play((long)Dispatcher.Invoke(new Func<long>(() => CurrentMediaTime)) - Proxy.OffsetCumulated);
        }

        public void SingleStepBackward()
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.SingleStepBackward());
                return;
            }
            Proxy.Goto(GotoMode.MONTAGE_BACKWARD, (long)Dispatcher.Invoke(new Func<long>(() => CurrentMediaTime)) - Proxy.OffsetCumulated);
        }

        /// <summary>
        /// Takes a proxy time; callers subtract OffsetCumulated before passing a timeline time.
        /// </summary>
        public void Goto(long time)
        {
            if (CheckAccess())
            {
                Task.Factory.StartNew(() => this.Goto(time));
                return;
            }
            Proxy.Goto(GotoMode.SPECIFIED, time);
        }

        /// <summary>
        /// Copies the proxy's selection flag into Selected on the dispatcher thread.
        /// </summary>
        public void SelectedGridObjectChanged()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(SelectedGridObjectChanged));
                return;
            }
            Selected = Proxy.IsSelected;
        }

    }
}
