/*
 * Simulates a video-analytics channel. ProcessFrame takes raw frame bytes, finds the most-changed
 * pixel through VcaPseudoAlgorithm, and returns metadata with two targets: one at that pixel and
 * one mirrored through the frame centre. Each processed frame advances FrameCounter, which drives
 * both the millisecond Timestamp and SimulateEvents, a fixed schedule that raises state, metadata,
 * alert, count, channel-changed and error events in set counter ranges. The fire helpers store
 * alerts and asynchronous metadata in fields, which GetAlerts and GetMetaDataList read back, while
 * counts are rebuilt on every request. InitActiveChannel must run before ProcessFrame so Width,
 * Height and Colors are set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows;
using SolneDor.VcaApi;

namespace SolneDor.VcaApiTestPlugin
{
    /// <summary>
    /// Test channel that simulates metadata, alerts, counts and state changes
    /// of a VCA channel.
    /// </summary>
    public class TestPluginChannel: ApiChannel
    {
        #region Protected Properties

        /// <summary>
        /// Ticks until 01.01.1970 00:00
        /// </summary>
        private static readonly long Timebase = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// Ticks per millisecond
        /// </summary>
        private static readonly int Tickfactor = 10000;

        /// <summary>
        /// Frame geometry from InitActiveChannel; these stay 0 until then, and ProcessFrame divides
        /// by Colors and Width, so an uninitialised channel throws DivideByZeroException there.
        /// </summary>
        protected int Width;
        protected int Height;
        protected int Colors;

        /// <summary>
        /// Runs 0..999 and wraps to 0 in ProcessFrame; it selects the SimulateEvents phase and
        /// offsets Timestamp by 100 ms per frame.
        /// </summary>
        protected long FrameCounter = 0;

        #endregion

        #region Private properties

        /// <summary>
        /// Limits reported through the MinMax properties: a fixed 320x240 frame, and 1000..10000
        /// milli-frames per second, that is 1 to 10 frames per second.
        /// </summary>
        private string _nameProperty = "Channel 1";
        private int _minFrameWidthProperty = 320;
        private int _maxFrameWidthProperty = 320;
        private int _minFrameHeightProperty = 240;
        private int _maxFrameHeightProperty = 240;
        private uint _minMilliFPS = 1000;
        private uint _maxMilliFPS = 10000;

        /// <summary>
        /// From here it has to be accessed within the plugin.
        /// </summary>
        protected List<Rule> RulesProperty = new List<Rule>();

        /// <summary>
        /// Starts as Unknown and is changed only by SimulateEvents, which compares against it so
        /// each state change event fires once per transition.
        /// </summary>
        private ChannelState _internalState = ChannelState.Unknown;
        /// <summary>
        /// One-shot flags that are never reset, so these two events fire at most once per channel
        /// even after FrameCounter wraps.
        /// </summary>
        private bool _channelChangedFired;
        private bool _errorOccuredFired;
        /// <summary>
        /// Captured in local time at construction; DateTimeToLong converts it to UTC before
        /// Timestamp uses it.
        /// </summary>
        private DateTime _initializedDateTime = DateTime.Now;


        /// <summary>
        /// Alerts
        /// </summary>
        private List<Alert> _latestAlerts = new List<Alert>();

        /// <summary>
        /// MetaData
        /// </summary>
        private List<MetaData> _latestAsyncMetaData = new List<MetaData>();

        /// <summary>
        /// Gains one point per FireMetaDataAvailable call and is never cleared, so the reported
        /// trajectory keeps growing for the life of the channel.
        /// </summary>
        private List<Point> _historyPathList = new List<Point>();

        /// <summary>
        /// Pseudo algorithm that creates rectangles and target points
        /// from a image.
        /// </summary>
        private VcaPseudoAlgorithm _pa = new VcaPseudoAlgorithm();

        #endregion

        /// <summary>
        /// Milliseconds since Timebase at construction plus 100 per frame; at FrameCounter 5 it is
        /// base + 500, and when the counter wraps from 999 to 0 it drops back by 99,900 ms.
        /// </summary>
        private long Timestamp => DateTimeToLong(_initializedDateTime) + 100*FrameCounter;

        #region API members

        public string Name
        {
            get { return _nameProperty; }            
            set { _nameProperty = value; }
        }

        /// <summary>
        /// A new tuple is built on each read from the min/max fields; the same holds for the two
        /// properties below.
        /// </summary>
        public new Tuple<int, int> MinMaxFrameWidth => new Tuple<int, int>(_minFrameWidthProperty, _maxFrameWidthProperty);

        public new Tuple<int, int> MinMaxFrameHeight => new Tuple<int, int>(_minFrameHeightProperty, _maxFrameHeightProperty);

        public new Tuple<uint, uint> MinMaxMilliFramesPerSecond => new Tuple<uint, uint>(_minMilliFPS, _maxMilliFPS);

        public virtual MetaDataMode SendingMetaData => MetaDataMode.Enabled;

        public RuleMode RuleConfigurationMode => RuleMode.WithAndWithoutExternalService;

        /// <summary>
        /// Reads through Rules, so replacing the list with the Rules setter changes this count.
        /// </summary>
        public int NumberOfRules => Rules.Count;

        public AlertingType IsAlertingOrCounting => AlertingType.Alerting;

        public new event EventHandler AlertOccurred;
        public new event EventHandler CountChanged;
        public new event EventHandler ChannelStateChanged;
        public new event EventHandler ErrorOccured;
        public new event EventHandler MetaDataAvailable;
        public new event EventHandler ChannelChanged;

        #region Static helpers

        /// <summary>
        /// Converts a DateTime to a unix timestamp that is UTC.
        /// </summary>
        /// <param name="time">Dat/Time to convert.</param>
        /// <returns>UTC timestamp since 1.1.1970 00:00 UTC.</returns>
        public static long DateTimeToLong(DateTime time)
        {
            // Ticks are 100 ns, so dividing the tick difference by 10000 gives milliseconds; a
            // time one second after Timebase yields 10,000,000 / 10000 = 1000.
            return (time.ToUniversalTime().Ticks - Timebase)/Tickfactor;
        }

        #endregion

        /// <summary>
        /// Initialize channel.
        /// </summary>
        /// <param name="width">Frame width in pixel.</param>
        /// <param name="height">Frame height in pixel.</param>
        /// <param name="numberOfColors">Number of colors of the frame.</param>
        /// <returns>OK on success, else errorcode.</returns>
        public virtual int InitActiveChannel(int width, int height, int numberOfColors)
        {
            Width = width;
            Height = height;
            Colors = numberOfColors;

            // Enabled is set before the thread starts; the background thread runs SimulateEvents
            // once and then ends, and on a fresh channel FrameCounter is 0, which matches no
            // branch there.
            Enabled = true;
            var thread = new Thread(SimulateEvents);
            thread.Start();
            // 0 is the success code that GetErrorDescription maps to "OK".
            return 0;
        }

        /// <summary>
        /// Passive mode is refused; -1 maps to "UNKNOWN" in GetErrorDescription.
        /// </summary>
        public virtual int InitPassiveChannel() => -1;

        public new int ProcessFrameAsync(byte[] frame, long timeStamp, AsyncCallback callback)
        {
            // The frame and callback are ignored and success is returned, so no metadata comes
            // from this path.
            return 0;
        }

        public virtual MetaData ProcessFrame(byte[] frame, long timeStamp)
        {
            // Incrementing before the check keeps the counter in 0..999: 999 becomes 1000 and is
            // reset to 0.
            ++FrameCounter;
            if (FrameCounter > 999)
                FrameCounter = 0;

            // Test code, determines position of maximum gray level difference
            // to virtually adopted background image (old frame)
            var iPos = _pa.GetMaxDifferenceP(frame);
            // GetMaxDifferenceP returns a byte index, and dividing by Colors (bytes per pixel)
            // gives a pixel index; with Colors 3 and Width 320, byte index 963 becomes pixel 321,
            // so y = 1 and x = 1.
            var iValue = iPos/Colors;

            int x;
            var y = Math.DivRem(iValue, Width, out x);

            var metaData = CreateMetaData(x, y, Timestamp);

            // Test code, wait for a moment
            // During this time, other events are likely to fire
            Thread.Sleep(10);
            // Events are raised synchronously on the caller's thread, so subscribers run before
            // the metadata is returned.
            SimulateEvents();
            return metaData;
        }

        /// <summary>
        /// Both coordinates are normalised to 0..1 by the frame size; x = 80 with Width 320 gives
        /// 0.25, and the second target is placed at 1 - 0.25 = 0.75.
        /// </summary>
        private MetaData CreateMetaData(int x, int y, long timestamp)
        {
            var metaData = new MetaData(timestamp);
            var to = new TrackingObject();
            var position = (double) x/Width;
            var length = (double) y/Height;
            to.Boundingbox = GetTargetRectangle(position, length);

            metaData.Targets.Add(to);

            var to2 = new TrackingObject();
            position = 1.0f - position;
            length = 1.0f - length;
            to2.Boundingbox = GetTargetRectangle(position, length);
            metaData.Targets.Add(to2);

            return metaData;
        }


        /// <summary>
        /// Creates some alerts for testing.
        /// </summary>
        private List<Alert> CreateAlerts(long timestamp)
        {
            var alert = new Alert();

            alert.CauseID = 12345;
            alert.AlertingRuleIndex = 0;
            alert.ThirdpartyEventId = "3nf37sdfk";
            alert.TimeOfEvent = timestamp;
            alert.TObject = new TrackingObject();
            alert.TObject.ID = 37;
            alert.TObject.Age = 38;
            // Indexes Rules[0], so at least one rule must exist; the only caller,
            // FireAlertOccurred via SimulateEvents, checks Rules.Count first.
            alert.TObject.BreakingRule = (int) Rules[0].ID;
            alert.TObject.Classification = TrackingObjectClassification.Human;
            alert.TObject.IdInLastFrame = 36;
            alert.TObject.SubtypeHuman = TrackingObjectClassificationSubtypeHuman.Child;
            // Boxes and trajectory points are normalised 0..1 frame coordinates, the same scale
            // GetTargetRectangle produces.
            alert.TObject.Boundingbox = new Rect(0.45, 0.45, 0.05, 0.1);
            // trajectory
            alert.TObject.HistoryPath = new List<Point>();
            alert.TObject.HistoryPath.Add(new Point(0.1, 0.1));
            alert.TObject.HistoryPath.Add(new Point(0.2, 0.15));
            alert.TObject.HistoryPath.Add(new Point(0.3, 0.1));
            alert.TObject.HistoryPath.Add(new Point(0.4, 0.15));
            alert.TObject.HistoryPath.Add(new Point(0.5, 0.25));
            alert.TObject.HistoryPath.Add(new Point(0.6, 0.15));
            alert.TObject.HistoryPath.Add(new Point(0.7, 0.1));
            alert.TObject.HistoryPath.Add(new Point(0.8, 0.1));
            alert.TObject.HistoryPath.Add(new Point(0.9, 0.1));
            alert.TObject.HistoryPath.Add(new Point(0.8, 0.15));
            alert.TObject.HistoryPath.Add(new Point(0.7, 0.2));
            alert.TObject.HistoryPath.Add(new Point(0.6, 0.25));
            alert.TObject.HistoryPath.Add(new Point(0.5, 0.3));
            alert.TObject.HistoryPath.Add(new Point(0.4, 0.35));
            alert.TObject.HistoryPath.Add(new Point(0.45, 0.4));
            alert.TObject.HistoryPath.Add(new Point(0.45, 0.45));




            var alert2 = new Alert();
            alert2.CauseID = 456;
            alert2.AlertingRuleIndex = 1;
            alert2.ThirdpartyEventId = "sdfgjoh";
            alert2.TimeOfEvent = timestamp;
            alert2.TObject = new TrackingObject();
            alert2.TObject.ID = 66;

            // Both alerts name the first rule as the broken one, although their AlertingRuleIndex
            // values differ.
            alert2.TObject.BreakingRule = (int) Rules[0].ID;
            alert2.TObject.Classification = TrackingObjectClassification.Vehicle;
            alert2.TObject.IdInLastFrame = 65;
            alert2.TObject.SubtypeVehicle = TrackingObjectClassificationSubtypeVehicle.Van;
            alert2.TObject.Boundingbox = new Rect(0.7, 0.7, 0.15, 0.1);
            // trajectory
            alert2.TObject.HistoryPath = new List<Point>();
            alert2.TObject.HistoryPath.Add(new Point(0.7, 0.7));
            alert2.TObject.HistoryPath.Add(new Point(0.6, 0.75));
            alert2.TObject.HistoryPath.Add(new Point(0.5, 0.7));
            alert2.TObject.HistoryPath.Add(new Point(0.4, 0.75));
            alert2.TObject.HistoryPath.Add(new Point(0.5, 0.75));
            alert2.TObject.HistoryPath.Add(new Point(0.6, 0.75));
            alert2.TObject.HistoryPath.Add(new Point(0.7, 0.7));
            alert2.TObject.HistoryPath.Add(new Point(0.8, 0.7));
            alert2.TObject.HistoryPath.Add(new Point(0.9, 0.7));
            alert2.TObject.HistoryPath.Add(new Point(0.8, 0.75));
            alert2.TObject.HistoryPath.Add(new Point(0.7, 0.6));
            alert2.TObject.HistoryPath.Add(new Point(0.6, 0.55));
            alert2.TObject.HistoryPath.Add(new Point(0.5, 0.5));
            alert2.TObject.HistoryPath.Add(new Point(0.45, 0.55));
            alert2.TObject.HistoryPath.Add(new Point(0.55, 0.6));
            alert2.TObject.HistoryPath.Add(new Point(0.65, 0.65));

            // A new list is returned on each call and replaces _latestAlerts in FireAlertOccurred.
            return new List<Alert> {alert, alert2};
        }

        private List<Count> CreateCounts()
        {
            var toReturn = new List<Count>();

            //create a Count
            var c1 = new Count();
            c1.CauseId = 123;
            // Counts follow the frame counter, so they rise while frames are processed and fall
            // back to 0 on wrap.
            c1.Counter = FrameCounter;

            var to = new TrackingObject();

            var x = 0.25;
            var y = 0.75;
            to.Boundingbox = GetTargetRectangle(x, y);

            c1.LastObject = to;
            // Rule indexes 3 and 2 refer to positions in Rules; VcaPlugin.CreateNewChannel adds
            // four rules, so both exist there.
            c1.RuleIndex = 3;
            toReturn.Add(c1);

            //create a second Count
            var c2 = new Count();
            c2.CauseId = 456;
            // Scaled and truncated toward zero: FrameCounter 260 gives (long)598.0 = 598.
            c2.Counter = (long) (FrameCounter*2.3);

            var to2 = new TrackingObject();

            x = 0.75;
            y = 0.25;
            to2.Boundingbox = GetTargetRectangle(x, y);

            c2.LastObject = to2;
            c2.RuleIndex = 2;
            toReturn.Add(c2);

            return toReturn;
        }

        /// <summary>
        /// Builds a fixed 0.04 x 0.05 box centred on the normalised point, then shifts it so it
        /// lies fully inside 0..1.
        /// </summary>
        private Rect GetTargetRectangle(double x, double y)
        {
            const double length = 0.04;
            const double height = 0.05;
            var posx = x - length/2;
            var posy = y - height/2;

            // Examples: x = 0.01 gives posx -0.01, clamped to 0; x = 0.99 gives posx 0.97, and
            // since 0.97 + 0.04 exceeds 1 it becomes 0.96.
            if (posx < 0)
                posx = 0;
            if (posx + length > 1)
                posx = 1 - length;
            if (posy < 0)
                posy = 0;
            if (posy + height > 1)
                posy = 1 - height;
            return new Rect(posx, posy, length, height);
        }

        public string GetErrorDescription(int errorNumber)
        {
            // Only code 0 has a description; every other code, including the -1 from
            // InitPassiveChannel, returns "UNKNOWN".
            if (errorNumber == 0)
                return "OK";
            else
                return "UNKNOWN";
        }

        /// <summary>
        /// Add a Rule given as XML-String.
        /// </summary>
        /// <param name="xml">XML-String that selects rule type and parameters.</param>
        public void AddRuleXml(string xml)
        {
        }

        /// <summary>
        /// Set a numeric parameter of channel.
        /// </summary>
        /// <param name="parameter">Parameter to set.</param>
        /// <param name="value">Value to set.</param>
        public void SetNumericParameter(uint parameter, float value)
        {
        }

        /// <summary>
        /// Get the value of a channel parameter.
        /// </summary>
        /// <param name="parameter">The parameter to look up.</param>
        /// <returns>A fixed test value.</returns>
        public float GetNumericParameter(uint parameter)
        {
            // Returns 0.3 for every parameter regardless of what SetNumericParameter received.
            return 0.3f;
        }

        /// <summary>
        /// Test channel, just returns the rules.  
        /// </summary>
        /// <returns>Rules of this channel.</returns>
        public List<Rule> Rules
        {
            get { return RulesProperty; }
            // Replaces the list reference; RulesProperty is protected so subclasses can reach the
            // same list.
            set { RulesProperty = value; }
        }

        public long ID { get; set; }

        public string ThirdpartyID
        {
            // The getter always returns the fixed value and the setter discards what is assigned.
            get { return "0815"; }
            set {}
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Sets the configuration of a rule as XML string.
        /// </summary>
        /// <param name="ruleIndex">Index of the rule to set.</param>
        /// <param name="xml">XML string to set.</param>
        public void SetRuleXml(uint ruleIndex, string xml)
        {
        }

        /// <summary>
        /// Gets the configuration of a rule as XML string.
        /// </summary>
        /// <param name="ruleIndex">Index of the rule to get.</param>
        public string GetRuleXml(uint ruleIndex)
        {
            // Returns the same fixed string for every index.
            return "<xml></xml>";
        }

        List<Tuple<uint, float, float, float, float, string>>
            ApiChannel.GetAllNumericParameters()
        {
            // An empty list is returned, so no numeric parameters are advertised.
            return new List<Tuple<uint, float, float, float, float, string>>();
        }

        public string ConfigurationUrl => string.Empty;

        public string ViewUrl => string.Empty;

        public virtual DeviceType ThirdPartyChannelType
        {
            // The getter is fixed to an active camera and assignments are ignored; subclasses may
            // override it.
            get { return DeviceType.VcaCameraActive; }
            set { }
        }

        public ChannelState GetChannelState => _internalState;

        /// <summary>
        /// Returns the field's own list, which FireMetaDataAvailable clears and refills, so a
        /// caller holding it sees later changes.
        /// </summary>
        public List<MetaData> GetMetaDataList() => _latestAsyncMetaData;

        public List<int> GetErrorList() => new List<int>();

        /// <summary>
        /// Empty until the first FireAlertOccurred call, then holds the last two alerts created.
        /// </summary>
        List<Alert> ApiChannel.GetAlerts() => _latestAlerts;

        /// <summary>
        /// Rebuilt on every call, so the counters reflect FrameCounter at the moment of the
        /// request.
        /// </summary>
        List<Count> ApiChannel.GetCountList() => CreateCounts();

        public List<Tuple<string, string>> GenericParameters
        {
            get { return new List<Tuple<string, string>>(); }
            set { }
        }

        public void SetCredentials(string username, string password)
        {
        }

        public void SetExternalServiceParameters(string hostOrIP, int port)
        {
        }

        public IPEndPoint CameraEndpoint { get; set; }

        public bool Enabled { get; set; }

        #endregion

        #region Helper methods

        private void FireChannelChanged()
        {
            // Each fire helper checks for subscribers first, so with no handlers attached nothing
            // is invoked.
            if (ChannelChanged != null)
            {
                ChannelChanged(this, EventArgs.Empty);
            }
        }

        private void FireErrorOccurred()
        {
            if (ErrorOccured != null)
            {
                ErrorOccured(this, EventArgs.Empty);
            }
        }

        private void FireCountChanged()
        {
            if (CountChanged != null)
            {
                CountChanged(this, EventArgs.Empty);
            }
        }

        private void FireAlertOccurred(long timestamp)
        {
            // Alerts are stored before the event is raised so handlers can read them through
            // GetAlerts.
            _latestAlerts = CreateAlerts(timestamp);
            if (AlertOccurred != null)
            {
                AlertOccurred(this, EventArgs.Empty);
            }
        }

        private void FireMetaDataAvailable(long timestamp)
        {
            _latestAsyncMetaData.Clear();
            // Integer arithmetic moves the target diagonally as frames advance; Width 320 and
            // FrameCounter 160 give x = 51200 / 500 = 102, and Height 240 gives y = 76.
            var x = Width*FrameCounter/500;
            var y = Height*FrameCounter/500;
            var metaData = CreateMetaData((int)x, (int)y, timestamp);

            // BottomLeft of the first target's box is appended to the persistent path list before
            // it is copied into this frame's target.
            _historyPathList.Add(metaData.Targets[0].Boundingbox.BottomLeft);
            // set history path of detected target
            metaData.Targets[0].HistoryPath.AddRange(_historyPathList.ToArray());
            // The copy is reversed so the newest point comes first and the oldest last.
            metaData.Targets[0].HistoryPath.Reverse();

            _latestAsyncMetaData.Add(metaData);
            if (MetaDataAvailable != null)
            {
                MetaDataAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires channel state changed event.
        /// </summary>
        private void FireChannelStateChanged()
        {
            if (ChannelStateChanged != null)
            {
                ChannelStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Schedules events for simulation.
        /// </summary>
        protected void SimulateEvents()
        {
            // Taken once so alert and metadata raised in the same call carry the same time.
            var timestamp = Timestamp;

            // Thresholds are tested from highest to lowest, so exactly one branch runs per call:
            // 21-50 Sending, 51-150 AlertingAndSending, 151-200 metadata, 201-250 alerts plus
            // metadata, 251-300 counts, 301-350 channel changed, above 350 error; 0-20 does
            // nothing.
            if (FrameCounter > 350)
            {
                if (_errorOccuredFired == false)
                {
                    _errorOccuredFired = true;
                    FireErrorOccurred();
                }
            }
            else if (FrameCounter > 300)
            {
                if (_channelChangedFired == false)
                {
                    _channelChangedFired = true;
                    FireChannelChanged();
                }
            }
            else if (FrameCounter > 250)
            {
                // Unlike the guarded events, this fires on every call while the counter is in
                // 251..300.
                FireCountChanged();
            }
            else if (FrameCounter > 200)
            {
                // Alerts need a rule because CreateAlerts reads Rules[0]; metadata is raised
                // either way.
                if (Rules.Count > 0)
                    FireAlertOccurred(timestamp);
                FireMetaDataAvailable(timestamp);
            }
            else if (FrameCounter > 150)
            {
                FireMetaDataAvailable(timestamp);
            }
            else if (FrameCounter > 50)
            {
                // After a wrap the state is AlertingAndSending, so at 21 it switches back to
                // Sending and both state events fire again in each cycle.
                if (_internalState != ChannelState.AlertingAndSending)
                {
                    _internalState = ChannelState.AlertingAndSending;
                    FireChannelStateChanged();
                }
            }
            else if (FrameCounter > 20)
            {
                if (_internalState != ChannelState.Sending)
                {
                    _internalState = ChannelState.Sending;
                    FireChannelStateChanged();
                }
            }
        }

        #endregion
    }
}
