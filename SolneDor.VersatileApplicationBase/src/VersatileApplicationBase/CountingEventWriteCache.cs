/*
 * Groups counting deltas per rule into one-minute buckets held in a locked list. Every 30 seconds
 * a timer passes each bucket whose end time has passed to the installation's recognition agent,
 * then removes it. The first Write initializes the cache and starts the timer, and Dispose stops
 * the timer.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;
using SolneDor.VcaApi;
using System.Threading;

namespace SolneDor.VersatileApplicationBase
{
    public class CountingEventWriteCache : IDisposable
    {

        private System.Timers.Timer _cacheTimer = new System.Timers.Timer(30000);
        private List<CountingEventData> _myCache = new List<CountingEventData>();
        private Guid _installationID;
        /// <summary>
        /// -1 marks an uninitialized cache, and Write calls Init on the first call that sees a
        /// negative value.
        /// </summary>
        private long _channelID = -1;

        public void Init(Guid installationId ,long newChannelID)
        {
            _installationID = installationId;
            this._channelID = newChannelID;
            _cacheTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimerElapsed);
            _cacheTimer.Start();
        }

        /// <summary>
        /// Returns the delta of the first bucket for the rule that has not yet been flushed,
        /// whether or not its minute has ended, or 0 when there is none.
        /// </summary>
        public Int64 GetCachedDeltaForID(Int64 ruleID)
        {
            lock (this._myCache)
            {
                for (int i = 0; i < this._myCache.Count; i++)
                {
                    if (this._myCache[i].RuleId == ruleID)
                    {
                        return this._myCache[i].Delta;
                    }
                }
                return 0;
            }
        }

        public void Write(long timestamp, long delta, long ruleId, long channelId, System.Guid installationId)
        {
            lock (this._myCache)
            {
                if (this._channelID < 0)
                {
                    this.Init(installationId, channelId);
                }

                for (int i = 0; i < this._myCache.Count; i++)
                {
                    // Only a bucket whose minute has not yet ended absorbs the delta; otherwise a
                    // new bucket is opened.
                    if (this._myCache[i].RuleId == ruleId && this._myCache[i].EndTime > TimeConversion.NowAsLong)
                    {
                        this._myCache[i].Delta += delta;
                        return;
                    }
                }
                CountingEventData newEntry= new CountingEventData();
                // Floors the timestamp to its minute: for example, 125000 / 60000 = 2.08, which
                // floors to 2, and 2 × 60000 gives a start of 120000 and an end of 180000.
                newEntry.StartTime = (long)(Math.Floor((float)timestamp / (float)60000));
                newEntry.StartTime *= 60000;
                newEntry.EndTime = newEntry.StartTime + 60000;
                newEntry.Delta = delta;
                newEntry.RuleId = ruleId;
                // Uses the channel fixed at initialization, not the channelId argument.
                newEntry.ChannelId = this._channelID;
                this._myCache.Add(newEntry);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it takes the list's lock as Write and
        /// GetCachedDeltaForID do.
        /// </summary>
        protected void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (this._myCache)
            {
                for (int i = 0; i < this._myCache.Count; i++)
                {
                    // A failed hand-off skips the removal, so the bucket stays in the list and is
                    // retried on the next tick.
                    try
                    {
                        if (this._myCache[i].EndTime < TimeConversion.NowAsLong)
                        {
                            InstallationManager.GetInstance().GetInstallation(_installationID).RecognitionAgent.AddCountEventData(this._myCache[i]);

                            // Stepping i back keeps the loop on the element that shifted into the
                            // removed slot.
                            this._myCache.RemoveAt(i);
                            i--;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Dispose()
        {
            this._cacheTimer.Stop();
        }
    }
}
