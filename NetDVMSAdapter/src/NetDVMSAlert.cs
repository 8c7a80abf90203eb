/*
 * Represents one alert source of the NetDVMS adapter. It is configured either by Parse from an XML
 * node or by SetValues, then answers identity and flag queries, forwards manual triggers to the
 * parent adapter and reads past occurrences through a SOAP request. FireAlert, called from inside
 * the assembly, raises OnAlertReceived and, once SetStatusMask has linked a camera, passes the
 * stored status to that camera. Parse or SetValues must run before Trigger or GetHistory, since
 * both use the parent adapter stored there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Ocularis;
using System.Windows.Forms;
using DortaVo;
using System.Runtime.CompilerServices;

namespace NetDVMSAdapter
{
    public class NetDVMSAlert : IAlert, IDevice, IBrowseable, IOutputAlert
    {
        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);
        private string m_strGUID;
        private string m_strDisplayName;
        internal string m_strTriggerHost;
        private bool m_bHasHistory;
        private bool m_bManual;
        private NetDVMSAdapterImpl m_parentAdapter;
        private NetDVMSCamera m_parentCamera;
        private CAMERA_STATUS m_camerastatus;
        private AlertCategory m_category;
        /// <summary>
        /// Starts as true, so an alert set up without Parse or SetValues reports itself as realtime
        /// through IsRealtime.
        /// </summary>
        private bool m_bFires = true;

        /// <summary>
        /// Links this alert to a camera and the status it reports; without this call FireAlert only
        /// raises the event.
        /// </summary>
        internal void SetStatusMask(NetDVMSCamera camera, CAMERA_STATUS status)
        {
            m_parentCamera = camera;
            this.m_camerastatus = status;
        }

        #region IAlert Members

        public bool SetHasHistory
        {
            set
            {
                m_bHasHistory = value;
            }
        }

        public bool SetFires
        {
            set
            {
                m_bFires = value;
            }
        }

        public AlertCategory Category
        {
            get
            {
                return m_category;
            }
            set
            {
                m_category = value;
            }
        }

        public string DisplayName
        {
            set
            {
                m_strDisplayName = value;
            }
        }

        public string Guid
        {
            set
            {
                m_strGUID = value;
            }
        }

        public bool Parse(XmlNode alertNode, NetDVMSAdapterImpl adapter)
        {
            m_parentAdapter = adapter;
            try
            {
                // A missing type attribute throws here and ends in the catch, so Parse returns
                // false. m_bManual is only ever set to true here, never cleared.
                if (alertNode.Attributes["type"].Value.CompareTo("Manual") == 0)
                {
                    m_bManual = true;
                }
                if (alertNode.Attributes["type"].Value.CompareTo("Output") == 0)
                {
                    //Output alerts can't fire
                    m_bHasHistory = true;
                    m_bFires = false;
                }
                else
                {
                    // Any type other than "Output", including "Manual", keeps history and fires.
                    m_bHasHistory = true;
                    m_bFires = true;
                }
                m_strDisplayName = alertNode.InnerText;
                // The GUID is stored upper-cased; GetHistory lower-cases it again for the request.
                // If the guid attribute is missing, the display name and flags are already set
                // when false is returned.
                m_strGUID = alertNode.Attributes["guid"].Value.ToUpper();
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Unlike Parse, stores the id unchanged and leaves the manual flag and category as they
        /// were.
        /// </summary>
        public void SetValues(string id, string displayName, bool bFires, bool bHasHistory,
            NetDVMSAdapterImpl adapter)
        {
            this.m_bFires = bFires;
            this.m_bHasHistory = bHasHistory;
            this.m_parentAdapter = adapter;
            this.m_strGUID = id;
            this.m_strDisplayName = displayName;
        }


        private AlertReceived m_alertReceived; // Event
        public event AlertReceived OnAlertReceived // Event accessor
        {
            // Synchronized locks on the instance, so concurrent add and remove calls cannot
            // overwrite each other's combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add // Adding a new handler
            {
                m_alertReceived = (AlertReceived)Delegate.Combine(m_alertReceived, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove // Removing a handler
            {
                m_alertReceived = (AlertReceived)Delegate.Remove(m_alertReceived, value);
            }
        }

        public bool IsRealtime()
        {
            return m_bFires;
        }

        public string GetID()
        {
            return m_strGUID;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public bool HasHistory()
        {
            return m_bHasHistory;
        }

        public bool IsManual()
        {
            return m_bManual;
        }

        public void Trigger()
        {
            m_parentAdapter.ExecuteTrigger(this);
        }

        public IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents)
        {
            int iCountBefore;
            int iCountAfter;
            // dtStop only chooses the direction. For example, start 10:00, stop 09:00 and a
            // maximum of 5 give 5 occurrences before 10:00 and none after. A stop at or after the
            // start searches forward instead.
            if (dtStop < dtStart)
            {
                iCountBefore = iMaxEvents;
                iCountAfter = 0;
            }
            else
            {
                iCountBefore = 0;
                iCountAfter = iMaxEvents;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<alertIds>");
            sb.Append("<guid>" + m_strGUID.ToLower() + "</guid>");
            sb.Append("</alertIds>");
            sb.Append("<centerTime>" + dtStart.ToString("o") + "</centerTime>");
            sb.Append("<maxTimeBefore>");
            // 864e9 microseconds is 864,000 seconds, a ten-day window on each side of dtStart,
            // written as 864000000000.
            sb.Append("<MicroSeconds>" + ((decimal)864e+9).ToString() + "</MicroSeconds>");
            sb.Append("</maxTimeBefore>");
            sb.Append("<maxCountBefore>" + iCountBefore.ToString() + "</maxCountBefore>");
            sb.Append("<maxTimeAfter>");
            sb.Append("<MicroSeconds>" + ((decimal)864e+9).ToString() + "</MicroSeconds>");
            sb.Append("</maxTimeAfter>");
            sb.Append("<maxCountAfter>" + iCountAfter.ToString() + "</maxCountAfter>");

            // The request waits at most 10 seconds for the server's reply.
            string soapAlertResults = m_parentAdapter.PostSoapRequest("AlertsGetAroundWithSpan",
                sb.ToString(), new TimeSpan(0, 0, 10));
            XmlDocument l_resultsDoc = new XmlDocument();
            // A reply that is not valid XML throws here; nothing in this method catches it.
            l_resultsDoc.LoadXml(soapAlertResults);
            XmlNamespaceManager nsmgr = m_parentAdapter.GetNamespaceManager();
            List<DateTime> alerts = new List<DateTime>();
            foreach (XmlNode alertOccurrence in l_resultsDoc.SelectNodes(
                "//soap:Envelope/soap:Body/server:AlertsGetAroundWithSpanResponse/server:AlertsGetAroundWithSpanResult/server:AlertOccurrence/server:Time", nsmgr))
            {
                // Times are added in the order the response lists them; a time DateTime.Parse
                // cannot read throws.
                alerts.Add(DateTime.Parse(alertOccurrence.InnerText));
            }
            return alerts;
        }

        public AlertCategory GetAlertCategory()
        {
            return m_category;
        }

        public string GetTimelineUrl()
        {
            return "";
        }

        #endregion
        /// <summary>
        /// Subscribers are notified before the camera status message is sent.
        /// </summary>
        internal void FireAlert()
        {
            if (m_alertReceived != null)
            {
                m_alertReceived(this);
            }
            if (m_parentCamera != null)
            {
                m_parentCamera.FireStatusMessage(m_camerastatus);
            }
        }

        public Boolean IsOutput
        {
            get
            {
                // True only for a manual alert in the administrative category; an alert parsed
                // with type "Output" does not by itself count.
                if ((GetAlertCategory() == AlertCategory.AdministrativeCategory) && IsManual())
                    return true;
                else
                    return false;
            }
        }
    }
}
