/*
 * Evaluates one counting rule against a threshold and starts or ends its alarm to match. Counts
 * per rule and channel live in the DataCollector's list. Counting-trigger events add to them as
 * they arrive, and a timer that runs every minute re-syncs them from the stored
 * COUNTING_EVENT_DATA sums since CheckTime. A separate one-shot timer zeroes all counts at
 * ResetTime and re-arms itself for the next hourly, daily, weekly or monthly boundary. CheckRule
 * folds the Root tree into one sum and compares it with Value, and CountingLock keeps the event
 * handler and both timer callbacks from changing the list at the same time.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;
using SolneDor.BusinessLogic.Cosm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A Countingrule which is created from a countingtemplate and manages a tree of countingdata
    /// </summary>
    public class VaRule :IDisposable
    {
        #region Fields

        /// <summary>
        /// The current operator root of the rule.
        /// </summary>
        public TreeObject Root;
        private DataCollector DataCollector;
        private long Value;
        private Guid InstallationId;
        /// <summary>
        /// 0 means the alarm holds when the sum exceeds Value and 1 when the sum is below it; any
        /// other value never raises it.
        /// </summary>
        private int Condition;
        private long AlarmID;
        private long ID;
        private System.Timers.Timer Timer;
        private System.Timers.Timer FixValueTimer;
        private DateTime ResetTime;
        /// <summary>
        /// Start of the current counting window; the minute re-sync only sums events whose END_TIME
        /// lies between this time and now.
        /// </summary>
        private DateTime CheckTime;
        private int ResetIntervall;
        private bool IsDisposing = false;
        /// <summary>
        /// Guards CountingDataList, which the event handler and both timers' Elapsed callbacks use
        /// from different threads.
        /// </summary>
        private readonly object CountingLock = new object();
        #endregion

        #region Properties

        /// <summary>
        /// The name of the Rule
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// The current Event Agent.
        /// </summary>
        public EventAgent EventAgent { get { return InstallationManager.GetInstance().GetInstallation(InstallationId).EventAgent; } }

        /// <summary>
        /// The current Recognition Agent.
        /// </summary>
        public RecognitionAgent RecAgent { get { return InstallationManager.GetInstance().GetInstallation(InstallationId).RecognitionAgent; } }

        /// <summary>
        /// The current Alarm Agent.
        /// </summary>
        public AlarmAgent AlarmAgent { get { return InstallationManager.GetInstance().GetInstallation(InstallationId).AlarmAgent; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of SolneDor.VersatileApplicationBase.VaRule with the current Event Agent.
        /// </summary>
        public VaRule(string name, Guid installationID, long value, int condition, long alarmID, long id, int resetIntervall, int resetTime)
        {
            InstallationId = installationID;
            Name = name;
            // The subscription comes after InstallationId is set, because the EventAgent property
            // looks the agent up through that id.
            EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            DataCollector = new DataCollector(installationID);
            Value = value;
            AlarmID = alarmID;
            ID = id;
            Condition = condition;
            Timer = new System.Timers.Timer();
            FixValueTimer = new System.Timers.Timer();
            // The first re-sync fires half a second after construction, and the callback then
            // widens the interval to one minute.
            FixValueTimer.Interval = 500;
            FixValueTimer.AutoReset = true;
            FixValueTimer.Elapsed += FixValueTimer_Elapsed;
            FixValueTimer.Start();
            ResetIntervall = resetIntervall;
            // This must run before SetTimer, which arms the reset timer from the ResetTime it
            // computes.
            ParseResetTime(resetIntervall, resetTime);
            SetTimer(ResetTime);
        }

        void FixValueTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Every tick sets this, so later ticks come once a minute, and AutoReset keeps the
            // timer repeating.
            FixValueTimer.Interval = 60000;

            // A tick that was already queued when Dispose ran stops here, before it touches the
            // agents.
            if (IsDisposing)
            {
                return;
            }

            DateTime now = DateTime.Now;

            // Returns one row per rule and channel pair, holding the summed DELTA of all events
            // that ended since CheckTime; START_TIME and END_TIME come back as the constant -1.
            MethodResult<IEnumerable<CountingEventData>> result =  RecAgent.GetCountingQueryData("SELECT SUM(DELTA), -1 AS START_TIME, -1 AS END_TIME, RULE_ID, CHANNEL_ID FROM COUNTING_EVENT_DATA WHERE END_TIME BETWEEN " + TimeConversion.DateTimeToLong(CheckTime) + " AND " + TimeConversion.DateTimeToLong(now) + " GROUP BY RULE_ID, CHANNEL_ID");

            // The lock covers the whole merge. If the query fails, the list stays as it was, but
            // the rule is still evaluated below.
            lock (CountingLock)
            if (result.Result == Error.OK)
            {
                if (DataCollector.CountingDataList.Count != 0)
                {
                    foreach (CountingEventData d in result.ReturnValue)
                    {
                        bool currentCountingDataFound = false;
                        foreach (CountingData c in DataCollector.CountingDataList)
                        {
                            if(c.RuleId == d.RuleId && c.ChannelId == d.ChannelId)
                            {
                                // Each existing entry with the same rule and channel is passed the
                                // database sum through CompareDelta instead of being replaced.
                                c.CompareDelta(d.Delta);
                                currentCountingDataFound = true;
                            }
                        }

                        // A row with no matching entry, like every row when the list is empty,
                        // becomes a new entry seeded with the stored sum.
                        if(!currentCountingDataFound)
                        {
                            CountingData data = new CountingData();
                            data.ChannelId = d.ChannelId;
                            data.DeltaSum = d.Delta;
                            data.RuleId = d.RuleId;
                            DataCollector.CountingDataList.Add(data);
                        }
                    }   
                }
                else
                {
                    foreach (CountingEventData d in result.ReturnValue)
                    { 
                        CountingData data = new CountingData();
                        data.ChannelId = d.ChannelId;
                        data.DeltaSum = d.Delta;
                        data.RuleId = d.RuleId;
                        DataCollector.CountingDataList.Add(data);
                    }
                }
            }

            // Every tick re-evaluates the rule, so the alarm is started or ended once a minute
            // even when no counting events arrive.
            if (CheckRule())
            {
                AlarmManager.GetInstance().TriggerAlarmStart(InstallationId, AlarmID, ID);
            }
            else
            {
                AlarmManager.GetInstance().TriggerAlarmEnd(InstallationId, AlarmID, ID);
            }
        }
        /// <summary>
        /// Derives the window from the mode: 0 is hourly, 1 is daily at hour resetTime, 2 is weekly
        /// on weekday resetTime (Sunday is 0), and 3 is monthly on day resetTime. CheckTime becomes
        /// the start of the window and ResetTime its end.
        /// </summary>
        private void ParseResetTime(int resetIntervall, int resetTime)
        {
            // The base is now, truncated to the full hour; modes 2 and 3 keep that hour of day in
            // both boundaries.
            ResetTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);

            if (resetIntervall == 0)
            {
                CheckTime = new DateTime(ResetTime.Ticks);
                ResetTime = ResetTime.AddHours(1);    
            }

            else if (resetIntervall == 1)
            {
                // Example: resetTime 6 at 14:20 gives 06:00 today, so CheckTime is 06:00 today and
                // ResetTime is 06:00 tomorrow. At 03:10, ResetTime stays 06:00 today and CheckTime
                // is 06:00 yesterday.
                ResetTime = ResetTime.AddHours(resetTime - ResetTime.Hour);
                if (DateTime.Now.Hour >= resetTime)
                {
                    CheckTime = new DateTime(ResetTime.Ticks);
                    ResetTime = ResetTime.AddDays(1);
                }
                else
                {
                    CheckTime = ResetTime.AddDays(-1);
                }
            }

            else if (resetIntervall == 2)
            {
                // Example: resetTime 1 on a Wednesday (3) at 10:15 moves back to Monday 10:00,
                // which becomes CheckTime, and ResetTime is the next Monday. On a Sunday (0) it
                // moves forward to Monday, and CheckTime is the Monday before.
                if ((int)ResetTime.DayOfWeek >= resetTime)
                {
                    ResetTime = ResetTime.AddDays(resetTime - (int)ResetTime.DayOfWeek);
                    CheckTime = new DateTime(ResetTime.Ticks);
                    ResetTime = ResetTime.AddDays(7);
                }
                else
                {
                    ResetTime = ResetTime.AddDays(resetTime - (int)ResetTime.DayOfWeek);
                    CheckTime = ResetTime.AddDays(-7);
                }      
            }

            else if (resetIntervall == 3)
            {
                // Example: resetTime 15 on the 20th makes the 15th of this month CheckTime and the
                // 15th of next month ResetTime. On the 10th, ResetTime is the 15th of this month
                // and CheckTime is one month earlier.
                ResetTime = ResetTime.AddDays(resetTime - ResetTime.Day);
                if (DateTime.Now.Day >= resetTime)
                {
                    CheckTime = new DateTime(ResetTime.Ticks);
                    ResetTime = ResetTime.AddMonths(1);
                }
                else
                {
                    CheckTime = ResetTime.AddMonths(-1);
                }
            }
        }

        /// <summary>
        /// Arms the one-shot timer with the time left until the given moment. Removing the handler
        /// before adding it keeps Reset attached only once, however often this is called.
        /// </summary>
        private void SetTimer(DateTime duration)
        {
            Timer.Interval = (duration - DateTime.Now).TotalMilliseconds;
            Timer.AutoReset = false;
            Timer.Elapsed -= Reset;
            Timer.Elapsed += Reset;
            Timer.Start();
        }

        /// <summary>
        /// Zeroes the counts, then moves both boundaries forward by one interval and re-arms the
        /// timer, so resets chain one after another without AutoReset.
        /// </summary>
        private void Reset(Object sender, ElapsedEventArgs e)
        {
            // Only the zeroing loop is inside the lock.
            lock (CountingLock)
            foreach (CountingData c in DataCollector.CountingDataList)
            {
                c.DeltaSum = 0;
            }

            SetNextReset();
            SetTimer(ResetTime);
        }

        /// <summary>
        /// For modes 0 to 3 this shifts the window forward by exactly one interval, so CheckTime
        /// takes the old ResetTime.
        /// </summary>
        private void SetNextReset()
        {
            if(ResetIntervall == 0)
            {
                ResetTime = ResetTime.AddHours(1);
                CheckTime = CheckTime.AddHours(1);
            }
            else if(ResetIntervall == 1)
            {
                ResetTime = ResetTime.AddDays(1);
                CheckTime = CheckTime.AddDays(1);
            }
            else if (ResetIntervall == 2)
            {
                ResetTime = ResetTime.AddDays(7);
                CheckTime = CheckTime.AddDays(7);
            }
            else if (ResetIntervall == 3)
            {
                ResetTime = ResetTime.AddMonths(1);
                CheckTime = CheckTime.AddMonths(1);
            }
        } 

        #endregion

        #region Methods
        /// <summary>
        /// Called when a HeavyweightEvent is received.
        /// </summary>
        /// <param name="obj">The received event.</param>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            // Only counting triggers are handled; all other event types are ignored.
            if (obj.Type == EventTypes.EVENT_TYPE_COUNTING_TRIGGER)
            {
                CountingTrigger trig = obj as CountingTrigger;
                lock (CountingLock)
                {
                    foreach (CountingData c in DataCollector.CountingDataList)
                    {
                        // The first entry matching both rule and channel receives the delta; if
                        // the event is not a CountingTrigger, trig is null and nothing changes.
                        if( trig != null && c.RuleId == trig.RuleId && c.ChannelId == trig.ChannelId)
                        {
                            c.IncreaseDelta(trig.Delta);
                            return;
                        }
                    }
                    if (trig != null)
                    {
                        // A rule and channel pair seen for the first time gets its own entry,
                        // built from the trigger.
                        DataCollector.CountingDataList.Add(new CountingData(trig));
                    }
                }

                // This is evaluated outside the lock, because CheckRule takes CountingLock itself.
                if (CheckRule())
                {
                    AlarmManager.GetInstance().TriggerAlarmStart(InstallationId, AlarmID, ID);
                }
                else
                {
                    AlarmManager.GetInstance().TriggerAlarmEnd(InstallationId, AlarmID, ID);
                }
            }
        }

        /// <summary>
        /// Checks if the rule is true.
        /// </summary>
        public bool CheckRule()
        {
            long sum;
            lock (CountingLock)
            {
                // Root must be assigned before the first tick or counting event, since the
                // recursion reads its Children.
                sum = CheckRuleRecursive(Root);
            }


            // Example: with Value 100, a sum of 120 raises the alarm under condition 0, and a sum
            // of exactly 100 meets neither condition.
            if (Condition == 0)
            {
                if(sum > Value)
                    return true;
            }
            else if (Condition == 1)
            {
                if(sum < Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A node with children and both IDs set to -1 is an operator that folds its children from
        /// left to right using its MathSign. Any other node is a leaf, read from DataCollector by
        /// channel and rule.
        /// </summary>
        private long CheckRuleRecursive(TreeObject treeObject)
        {
            long returnValue = 0;

            if (treeObject.Children.Count > 0 && treeObject.RuleID == -1 && treeObject.ChannelID == -1)
            {
                foreach (TreeObject t in treeObject.Children)
                {
                    // The first child seeds the result whatever the sign is. Example with children
                    // 5, 3 and 2: PLUS gives 10, MINUS gives 0, MULTIPLICATION gives 30, and AND
                    // or NONE keep only 5.
                    if (treeObject.Children.First() == t)
                    {
                        returnValue = returnValue + CheckRuleRecursive(t);
                    }
                    else
                    {
                        switch (treeObject.MathSign)
                        {
                            case MathSigns.AND:
                                break;
                            case MathSigns.NONE:
                                break;
                            case MathSigns.PLUS:
                                returnValue = returnValue + CheckRuleRecursive(t);
                                break;
                            case MathSigns.MINUS:
                                returnValue = returnValue - CheckRuleRecursive(t);
                                break;
                            case MathSigns.MULTIPLICATION:
                                returnValue = returnValue * CheckRuleRecursive(t);
                                break;
                            default:
                                break;
                        }
                    }
                }
                return returnValue;
            }
            else
            {
                return DataCollector.GetValue(treeObject.ChannelID, treeObject.RuleID);
            }
        }
        /// <summary>
        /// Checks if there are changes parameters in the counting template.
        /// </summary>
        /// <param name="item">The modified counting template.</param>
        public void CheckChanges(CountingTemplates item)
        {
            // Only AlarmID, Condition and Value are refreshed. The reset schedule and the tree
            // stay as they were built, and the new threshold applies from the next CheckRule.
            if (item.Alarm != AlarmID)
            {
                AlarmID = item.Alarm;
            }
            if (item.AlarmCondition != Condition)
            {
                Condition = item.AlarmCondition;
            }
            if (item.AlarmValue != Value)
            {
                Value = item.AlarmValue;
            }
        }
        /// <summary>
        /// Removes the current Rule.
        /// </summary>
        public void Dispose()
        {
            // The handlers are detached before the timers are stopped and disposed, so no later
            // tick reaches Reset or the re-sync.
            IsDisposing = true;
            EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
            Timer.Elapsed -= Reset;
            Timer.Stop();
            FixValueTimer.Elapsed -= FixValueTimer_Elapsed;
            FixValueTimer.Stop();
            Timer.Dispose();
            FixValueTimer.Dispose();
        }

        #endregion
    }
}
