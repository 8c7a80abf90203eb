/*
 * Presents a lightweight entity as a fault alert that is neither manual nor realtime. Load must
 * run before GetDisplayName or GetID, because both read the stored entity.
 */
using System;
using System.Collections.Generic;
using DortaVo;
using SolneDor.BusinessLogic;

namespace CayugaAdapter
{
    public class CayugaAlert : global::Ocularis.IAlert, global::Ocularis.IAlert2
    {

        private LightweightEntity _alertEntity = null;
        internal void Load(LightweightEntity en)
        {
            _alertEntity = en;
        }



        public object GetAlertData()
        {
            return _alertEntity;
        }

        public global::Ocularis.AlertCategory GetAlertCategory()
        {
            return global::Ocularis.AlertCategory.acFault;
        }
        public IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents)
        {
            // Returns a new empty list whatever the range or maximum, even though HasHistory
            // reports true.
            return new List<DateTime>();
        }
        public bool HasHistory()
        {
            return true;
        }
        public bool IsManual()
        {
            return false;
        }

        public bool IsRealtime()
        {
            return false;
        }

#pragma warning disable 67
        /// <summary>
        /// Declared for the interface; nothing here raises it, so warning 67 is suppressed.
        /// </summary>
        public event global::Ocularis.AlertReceived OnAlertReceived;
#pragma warning restore 67

        /// <summary>
        /// Intentionally empty: nothing happens when this alert is triggered.
        /// </summary>
        public void Trigger()
        {
        }

        public string GetDisplayName()
        {
            return _alertEntity.Name;
        }

        public string GetID()
        {
            return _alertEntity.ID.ToString();
        }

        public string GetTimelineUrl()
        {
              return "";
        }

 
    }
}
