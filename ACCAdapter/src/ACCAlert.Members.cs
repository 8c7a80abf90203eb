using System;
using System.Collections.Generic;

using Ocularis;

namespace ACCAdapter
{
    /// <summary>
    /// The IAlert, IDevice and IBrowseable half of ACCAlert. The adapter creates no alert yet, so
    /// these give the contract's plainest answers: a real-time detection alert without history.
    /// </summary>
    public partial class ACCAlert
    {
        internal string _id;
        internal string _name;

        public string GetID()
        {
            return _id;
        }

        public string GetDisplayName()
        {
            return _name;
        }

        public string GetTimelineUrl()
        {
            return null;
        }

        public bool IsRealtime()
        {
            return true;
        }

        public AlertCategory GetAlertCategory()
        {
            return AlertCategory.DETECTION;
        }

        public bool HasHistory()
        {
            return false;
        }

        public bool IsManual()
        {
            return false;
        }

        public void Trigger()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents)
        {
            throw new NotSupportedException();
        }
    }
}
