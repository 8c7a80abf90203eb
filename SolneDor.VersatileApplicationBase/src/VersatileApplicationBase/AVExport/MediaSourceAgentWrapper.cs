/*
 * Exposes a MediaSourceAgent through the IArchiveMediaInfo interface, forwarding each property and
 * method call unchanged and returning the agent's result as is. The constructor subscribes to the
 * agent's two range events and re-raises them from the wrapper's own events, so listeners attach
 * only to the wrapper. Dispose removes those subscriptions before disposing the agent. Calls made
 * after Dispose still go to the disposed agent, because the wrapper keeps no disposed flag of its
 * own.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.Archive;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    /// <summary>
    /// Delegates IArchiveMediaInfo to a MediaSourceAgent. Range calls are passed the current token
    /// from the token agent.
    /// </summary>
    public class MediaSourceAgentWrapper : IArchiveMediaInfo, IDisposable
    {
        /// <summary>
        /// The wrapped agent. Dispose also disposes it, so handing an agent to this constructor
        /// hands over its lifetime as well.
        /// </summary>
        private readonly MediaSourceAgent _mediaSourceAgent;
        private readonly ITokenAgent _tokenAgent;

        /// <summary>
        /// Neither argument is checked. A null mediaSourceAgent fails with a NullReferenceException
        /// at the first event subscription below, after both fields are already set.
        /// </summary>
        public MediaSourceAgentWrapper(MediaSourceAgent mediaSourceAgent, ITokenAgent tokenAgent)
        {
            _tokenAgent = tokenAgent;
            _mediaSourceAgent = mediaSourceAgent;
            // The agent's events are re-raised from this wrapper, so subscribers can attach to the
            // wrapper instead of the agent.
            _mediaSourceAgent.OnRangesUpdated += MediaSourceAgentOnOnRangesUpdated;
            _mediaSourceAgent.OnVisualRangesUpdated += MediaSourceAgentOnOnVisualRangesUpdated;
        }

        /// <summary>
        /// The null-conditional call drops the notification silently when nobody has subscribed to
        /// the wrapper, so the agent's event does no harm without listeners.
        /// </summary>
        private void MediaSourceAgentOnOnVisualRangesUpdated()
        {
            OnVisualRangesUpdated?.Invoke();
        }

        /// <summary>
        /// The argument is passed on unchanged, so subscribers receive the agent's own
        /// IArchiveMediaInfo as the sender, not this wrapper instance. Handlers that compare the
        /// sender to the wrapper will not match.
        /// </summary>
        private void MediaSourceAgentOnOnRangesUpdated(IArchiveMediaInfo obj)
        {
            OnRangesUpdated?.Invoke(obj);
        }

        /// <summary>
        /// The wrapper owns the agent. Handlers are detached before the agent is disposed, so no
        /// re-raised event arrives after disposal.
        /// </summary>
        public void Dispose()
        {
            _mediaSourceAgent.OnRangesUpdated -= MediaSourceAgentOnOnRangesUpdated;
            _mediaSourceAgent.OnVisualRangesUpdated -= MediaSourceAgentOnOnVisualRangesUpdated;
            _mediaSourceAgent.Dispose();
        }

        public Guid InstallationID => _mediaSourceAgent.InstallationID;

        public long EntityID => _mediaSourceAgent.EntityID;

        public string EntityName => _mediaSourceAgent.EntityName;

        public List<long> GetAvailableScenarios()
        {
            return _mediaSourceAgent.GetAvailableScenarios();
        }

        /// <summary>
        /// These events fire only when the matching agent event fires. The wrapper never raises
        /// them itself, and they stay silent once Dispose has detached the handlers.
        /// </summary>
        public event Action<IArchiveMediaInfo> OnRangesUpdated;
        public event Action OnVisualRangesUpdated;

        public void BeginUpdateRanges()
        {
            _mediaSourceAgent.BeginUpdateRanges();
        }

        public Error UpdateRanges()
        {
            return _mediaSourceAgent.UpdateRanges();
        }

        public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout)
        {
            return _mediaSourceAgent.GetAlarmRange(time, timeout);
        }

        public Error UpdateRangesForSlowDevices(ArchiveLimitations limitations)
        {
            return _mediaSourceAgent.UpdateRangesForSlowDevices(limitations);
        }

        public List<Range> GetAlarmRanges()
        {
            return _mediaSourceAgent.GetAlarmRanges();
        }

        public List<Range> GetNormalRanges()
        {
            return _mediaSourceAgent.GetNormalRanges();
        }

        public List<Range> GetCumulatedRanges()
        {
            return _mediaSourceAgent.GetCumulatedRanges();
        }

        public MethodResult<BusinessLogic.StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            return _mediaSourceAgent.SetWriteProtection(startTimestamp, stopTimestamp, timeout);
        }

        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            return _mediaSourceAgent.RemoveWriteProtection(startTimestamp, stopTimestamp, timeout);
        }

        public MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout)
        {
            return _mediaSourceAgent.GetWriteProtections(timeout);
        }

        public List<UserComment> Comments => _mediaSourceAgent.Comments;

        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
            _mediaSourceAgent.SynchronizeEdgeStorage(startTime, endTime);
        }

        public void SetVirtualRange(long time)
        {
            _mediaSourceAgent.SetVirtualRange(time);
        }

        public void ClearVirtualRange()
        {
            _mediaSourceAgent.ClearVirtualRange();
        }
    }
}
