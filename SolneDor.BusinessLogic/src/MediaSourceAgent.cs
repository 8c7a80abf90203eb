using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The archive of one media source (camera or audio) on the recorder that holds it: its normal and alarm recording
    /// ranges as far as the user may see them, write protections, RTSP information and edge storage synchronisation.
    /// The recorder is located through the installation and reached over its own connection.
    /// </summary>
    public class MediaSourceAgent : IArchiveMediaInfo
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaSourceAgent));

        private readonly object _lock = new object();
        private readonly MediaSourceProxyFactory _proxyFactory;
        private readonly RestrictionHandler _restrictionHandler;
        private IMediaSourceProxy _proxy;
        private List<Range> _normalRanges = new List<Range>();
        private List<Range> _alarmRanges = new List<Range>();
        private Range _virtualRange;
        private readonly IToken _token;

        public MediaSourceAgent(Guid installationID, long entityID)
        {
            InstallationID = installationID;
            EntityID = entityID;
            InstallationFacade = InstallationManager.GetInstance().GetInstallation(installationID);
            EntityName = InstallationFacade?.EntityAgent?.GetLightweightEntity(entityID)?.Name ?? string.Empty;
            _proxyFactory = InstallationFacade != null ? new MediaSourceProxyFactory(InstallationFacade) : null;
            _restrictionHandler = new RestrictionHandler(this);
            _restrictionHandler.SetRestriction(entityID);
        }

        /// <summary>
        /// A source of the first installation whose ranges the recorder reports, and the restrictions cut, as the
        /// token's user may see them.
        /// </summary>
        public MediaSourceAgent(IToken token, long entityID)
            : this(InstallationManager.GetInstance().GetInstallationIDs().FirstOrDefault(), entityID)
        {
            _token = token;
        }

        public Guid InstallationID { get; }

        public long EntityID { get; }

        public string EntityName { get; }

        public InstallationFacade InstallationFacade { get; }

        /// <summary>
        /// The token of the logged-in user, with which the recorder restricts what it reports.
        /// </summary>
        public IToken Token => _token ?? InstallationFacade?.TokenAgent?.Token;

        public List<UserComment> Comments { get; } = new List<UserComment>();

        public event Action<IArchiveMediaInfo> OnRangesUpdated;

        public event Action OnVisualRangesUpdated;

        private IMediaSourceProxy Proxy
        {
            get
            {
                lock (_lock)
                {
                    if (_proxy == null && _proxyFactory != null && !_proxyFactory.TryCreateProxy(EntityID, EntityName, ref _proxy))
                    {
                        _proxy = null;
                    }
                    return _proxy;
                }
            }
        }

        private static readonly Error NoRecorder = new Error(ErrorCode.SRPCSocketNotAvailable);

        public void BeginUpdateRanges()
        {
            Task.Run(() => UpdateRanges());
        }

        public Error UpdateRanges()
        {
            return UpdateRanges(null, null);
        }

        /// <summary>
        /// A slow device is asked only for the last of the time spans it supports.
        /// </summary>
        public Error UpdateRangesForSlowDevices(ArchiveLimitations limitations)
        {
            var span = limitations?.SupportedRangeUpdateTimespans?.DefaultIfEmpty(0).Max() ?? 0;
            if (span <= 0)
            {
                return UpdateRanges();
            }
            var now = TimeConversion.NowAsLong;
            return UpdateRanges(now - span, now);
        }

        private Error UpdateRanges(long? start, long? stop)
        {
            var proxy = Proxy;
            if (proxy == null)
            {
                return NoRecorder;
            }
            var result = proxy.GetRecordingInfos(EntityID, null, null, start, stop, Token?.SerializedToken, VmsTimeout.Default);
            if (result.Result != Error.OK)
            {
                Log.Info("UpdateRanges", "GetRecordingInfos of " + EntityID + " returned " + result.Result);
                return result.Result;
            }
            lock (_lock)
            {
                _normalRanges = _restrictionHandler.Restrictions.Aggregate(Restrict(result.ReturnValue.NormalRanges), (ranges, restriction) => restriction.FilterNormalRanges(ranges));
                _alarmRanges = _restrictionHandler.Restrictions.Aggregate(Restrict(result.ReturnValue.AlarmRanges), (ranges, restriction) => restriction.FilterAlarmRanges(ranges));
            }
            OnRangesUpdated?.Invoke(this);
            OnVisualRangesUpdated?.Invoke();
            return Error.OK;
        }

        /// <summary>
        /// Ranges older than the user may look back are cut away, and so are the restricted times of the source.
        /// </summary>
        private List<Range> Restrict(List<Range> ranges)
        {
            foreach (var range in ranges)
            {
                range.InstallationID = InstallationID;
            }
            var facade = InstallationFacade;
            return facade?.EntityAgent != null && facade.AuthAgent != null
                ? new ArchiveRangesFilterFactory(facade.EntityAgent, facade.AuthAgent).Create().ApplyArchiveRestriction(Token, ranges)
                : ranges;
        }

        public List<Range> GetNormalRanges()
        {
            lock (_lock)
            {
                var ranges = _normalRanges.ToList();
                if (_virtualRange != null)
                {
                    ranges.Add(_virtualRange);
                }
                return ranges;
            }
        }

        public List<Range> GetAlarmRanges()
        {
            lock (_lock)
            {
                return _alarmRanges.ToList();
            }
        }

        /// <summary>
        /// Normal and alarm ranges together, overlapping ones joined.
        /// </summary>
        public List<Range> GetCumulatedRanges()
        {
            var all = GetNormalRanges().Concat(GetAlarmRanges()).OrderBy(range => range.Start).ToList();
            var cumulated = new List<Range>();
            foreach (var range in all)
            {
                var last = cumulated.LastOrDefault();
                if (last != null && range.Start <= last.Stop)
                {
                    last.Stop = Math.Max(last.Stop, range.Stop);
                }
                else
                {
                    cumulated.Add(new Range(range.Start, range.Stop) { InstallationID = InstallationID });
                }
            }
            return cumulated;
        }

        /// <summary>
        /// The alarm scenarios whose recordings are among the alarm ranges.
        /// </summary>
        public List<long> GetAvailableScenarios()
        {
            return GetAlarmRanges().Select(range => range.ID).Where(id => id > 0).Distinct().ToList();
        }

        public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout)
        {
            var proxy = Proxy;
            return proxy == null ? new MethodResult<Range>(NoRecorder) : proxy.GetAlarmRecording(EntityID, InstallationID, time, timeout);
        }

        public MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            var proxy = Proxy;
            if (proxy == null)
            {
                return new MethodResult<StartStopResult>(NoRecorder);
            }
            var result = proxy.SetWriteProtection(startTimestamp, stopTimestamp, timeout);
            return result.Result == Error.OK
                ? new MethodResult<StartStopResult>(new StartStopResult { StartTimestamp = result.ReturnValue.Item1, StopTimestamp = result.ReturnValue.Item2 })
                : new MethodResult<StartStopResult>(result.Result);
        }

        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            return Proxy?.RemoveWriteProtection(startTimestamp, stopTimestamp, timeout) ?? NoRecorder;
        }

        public MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout)
        {
            var proxy = Proxy;
            if (proxy == null)
            {
                return new MethodResult<List<Range>>(NoRecorder);
            }
            var result = proxy.GetWriteProtections(0, long.MaxValue, timeout);
            return result.Result == Error.OK
                ? new MethodResult<List<Range>>(result.ReturnValue.Select(protection => new Range(protection.Item1, protection.Item2) { InstallationID = InstallationID, ID = EntityID }).ToList())
                : new MethodResult<List<Range>>(result.Result);
        }

        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
            var error = Proxy?.SynchronizeEdgeStorage(startTime, endTime) ?? NoRecorder;
            if (error != Error.OK)
            {
                Log.Info("SynchronizeEdgeStorage", "Synchronizing " + EntityID + " returned " + error);
            }
        }

        /// <summary>
        /// A range shown as recorded before the recorder reports it, for example while a recording is being made.
        /// </summary>
        public void SetVirtualRange(long time)
        {
            lock (_lock)
            {
                _virtualRange = _virtualRange == null ? new Range(time, time) { InstallationID = InstallationID } : new Range(_virtualRange.Start, time) { InstallationID = InstallationID };
            }
            OnVisualRangesUpdated?.Invoke();
        }

        public void ClearVirtualRange()
        {
            lock (_lock)
            {
                _virtualRange = null;
            }
            OnVisualRangesUpdated?.Invoke();
        }

        public MethodResult<string> GetRTSPInfo(long id, VmsTimeout timeout)
        {
            var proxy = Proxy;
            return proxy == null ? new MethodResult<string>(NoRecorder) : proxy.ReadRTSPInformation(id.ToString(), timeout);
        }

        public Error SetRTSPInfo(long id, string rtspString, VmsTimeout timeout)
        {
            return Proxy?.StoreRTSPInformation(id.ToString(), rtspString, timeout) ?? NoRecorder;
        }

        public Error RemoveRTSPInfo(long id, VmsTimeout timeout)
        {
            return Proxy?.RemoveRTSPInformation(id.ToString(), timeout) ?? NoRecorder;
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _proxy?.Dispose();
                _proxy = null;
            }
            _proxyFactory?.Dispose();
        }
    }
}
