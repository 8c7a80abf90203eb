/*
 * Throttles repeated events per string key. IsDelayTimeOver returns true at most once per delay
 * window for each key and counts the calls it turns down, and GetDelayTimeCount reads and clears
 * that count. Both maps are created lazily, and the throttling and reset paths share one lock.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    public class TimeoutService
    {
        private readonly object _thisLock = new object();

        private Dictionary<string, DateTime> _timeDelayMapProp;
        public Dictionary<string, DateTime> TimeDelayMap
        {
            get
            {
                return _timeDelayMapProp ?? (_timeDelayMapProp = new Dictionary<string, DateTime>());
            }
        }

        private Dictionary<string, uint> _counterProp;
        private Dictionary<string, uint> Counter
        {
            get
            {
                return _counterProp ?? (_counterProp = new Dictionary<string, uint>());
            }
        }

        public const int DefaultDelay = 10000; // 10s

        private void RegistryDelay(string delayKeyName)
        {
            if (!TimeDelayMap.ContainsKey(delayKeyName))
            {
                // DateTime(0) marks a key that has never passed; its span to now always exceeds
                // the delay, so the first call passes.
                DateTime defaultTime = new DateTime(0);

                TimeDelayMap.Add(delayKeyName, defaultTime);

            }
            if (!Counter.ContainsKey(delayKeyName))
            {
                Counter.Add(delayKeyName, 0);
            }
        }

        public uint GetDelayTimeCount(string logName)
        {
            uint ret = 0;
            if (Counter.ContainsKey(logName))
            {
                ret = Counter[logName];
                Counter[logName] = 0;
            }
            return ret;
        }

        public bool IsDelayTimeOver(string logName, int delayTime = 0)
        {
            TimeSpan span = new TimeSpan(0, 0, 0);
            return IsDelayTimeOver(logName, ref span, delayTime);
        }

        /// <summary>
        /// A delay of zero or less means DefaultDelay. With 10000 ms and a pass at 12:00:00, a call
        /// at 12:00:04 has a 4 s span, returns false and raises the counter; a call at 12:00:11
        /// returns true and starts a new window. span returns the elapsed time, or 1 second on a
        /// key's first pass.
        /// </summary>
        public bool IsDelayTimeOver(string logName, ref TimeSpan span, int delayTime = 0)
        {
            lock (this._thisLock)
            {
                int delay = delayTime > 0 ? delayTime : DefaultDelay;
                if (!this.TimeDelayMap.ContainsKey(logName) || !this.Counter.ContainsKey(logName))
                {
                    this.RegistryDelay(logName);
                }

                DateTime lastTimeLogged = this.TimeDelayMap[logName];

                span = DateTime.Now - lastTimeLogged;
                bool bOver = span.TotalMilliseconds >= delay;

                if (lastTimeLogged == new DateTime(0))
                {
                    span = new TimeSpan(0, 0, 1);
                }

                if (bOver)
                {
                    this.TimeDelayMap[logName] = DateTime.Now;
                }
                else
                {
                    this.Counter[logName]++;
                }

                return  bOver;
            }
        }

        /// <summary>
        /// Forgets every key, so each one passes on its next call.
        /// </summary>
        public void ResetAllTimeDelay()
        {
            lock (this._thisLock)
            {
                TimeDelayMap.Clear();
                Counter.Clear();
            }
        }
    }
}
