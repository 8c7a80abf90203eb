/*
 * Represents one alert type of a recorder adapter. One of two parse methods fills it from a server
 * XML node, and the interface methods then answer from the flags that method set. Parse marks an
 * alert as manual only when its type attribute is exactly "Manual", while ParseGlobalEvent marks
 * it as realtime and as having history. Both keep the parent adapter, which later carries Trigger
 * calls and the history SOAP request. GetHistory builds a request body from the stored ID, posts
 * it through that adapter and turns each returned occurrence time into a DateTime. FireAlert
 * raises OnAlertReceived when code such as the camera's status handling decides this alert has
 * happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using DortaVo;
using System.Net.Sockets;
using NetDVMSLayoutParser;
using System.Xml.XPath;
using Ocularis;

namespace Veldezo
{
    public class NetEVSAlert : IAlert, IDevice, IBrowseable
    {
        private string m_strGuid;
        private string m_strDisplayName;
        /// <summary>
        /// Set by ParseGlobalEvent or by the Fires property, and reported by IsRealtime.
        /// </summary>
        private bool m_bFires = false;
        private bool m_bHasHistory = false;
        private bool m_bManual = false;
        private NetEVSAdapter m_parentAdapter;
        private AlertCategory m_AlertCategory;

        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetEVSAdapter", false);

        /// <summary>
        /// Returns false instead of throwing when the node cannot be read, and logs the exception.
        /// A missing type attribute makes the attribute indexer return null, so the Value access
        /// throws and ends up in the catch. CompareTo is case-sensitive, so "manual" does not set
        /// the flag.
        /// </summary>
        internal bool Parse(XmlNode node, XmlNamespaceManager nsMgr, NetEVSAdapter parentAdapter)
        {
            try
            {
                if (node.Attributes["type"].Value.CompareTo("Manual") == 0)
                {
                    m_bManual = true;
                }

                m_parentAdapter = parentAdapter;
                m_strDisplayName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
                m_strGuid = XmlUtil.GetStringValue(node, "server:EventTypeId", nsMgr);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Uses the same true/false convention as Parse, but reads the ID from AlertTypeId instead
        /// of EventTypeId. It sets both the realtime and history flags and never the manual one.
        /// </summary>
        internal bool ParseGlobalEvent(XmlNode node, XmlNamespaceManager nsMgr, NetEVSAdapter parentAdapter)
        {
            try
            {
                m_bHasHistory = true;
                m_bFires = true;
                m_parentAdapter = parentAdapter;
                m_strDisplayName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
                m_strGuid = XmlUtil.GetStringValue(node, "server:AlertTypeId", nsMgr);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public event AlertReceived OnAlertReceived;

        public bool IsRealtime()
        {
            return m_bFires;
        }

        public bool HasHistory()
        {
            return m_bHasHistory;
        }

        public bool IsManual()
        {
            return m_bManual;
        }

        /// <summary>
        /// Needs Parse or ParseGlobalEvent to have run first, since that is where the parent
        /// adapter is set.
        /// </summary>
        public void Trigger()
        {
            m_parentAdapter.ActivateTrigger(this);
        }

        /// <summary>
        /// dtStart is sent as the center time, and dtStop only picks the direction. Example: start
        /// 12:00, stop 11:00 and a maximum of 20 give maxCountBefore 20 and maxCountAfter 0. A stop
        /// equal to or after the start puts all 20 after instead. Both directions use the same time
        /// span.
        /// </summary>
        public IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents)
        {
            int iCountBefore;
            int iCountAfter;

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


            StringBuilder strBld = new StringBuilder();
            strBld.Append("<alertIds>");
            // The ID is sent lowercased, however its case was stored.
            strBld.Append("<guid>" + m_strGuid.ToLower() + "</guid>");
            strBld.Append("</alertIds>");
            // "o" is the round-trip format, which keeps fractional seconds and any UTC or local
            // offset.
            strBld.Append("<centerTime>" + dtStart.ToString("o") + "</centerTime>");
            strBld.Append("<maxTimeBefore>");
            // 864000000000 micro seconds == 10 days
            strBld.Append("<MicroSeconds>864000000000</MicroSeconds>");
            strBld.Append("</maxTimeBefore>");
            strBld.Append("<maxCountBefore>" + iCountBefore.ToString() + "</maxCountBefore>");
            strBld.Append("<maxTimeAfter>");
            // 864000000000 micro seconds == 10 days
            strBld.Append("<MicroSeconds>864000000000</MicroSeconds>");
            strBld.Append("</maxTimeAfter>");
            strBld.Append("<maxCountAfter>" + iCountAfter.ToString() + "</maxCountAfter>");

            // Waits up to the ten-second timeout given here. Exceptions from the adapter are not
            // caught here, and neither are the XML and date parse errors below, so all of them
            // reach the caller.
            string strResult = m_parentAdapter.PostSoapRequest("AlertsGetAroundWithSpan", strBld.ToString(), TimeSpan.FromSeconds(10));

            // parse the response
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResult);

            XmlNamespaceManager nsMgr = m_parentAdapter.GetNamespaceManager();

            List<DateTime> alerts = new List<DateTime>();
            // Only Time elements at this exact path are counted, so an unmatched response gives an
            // empty list. Times are returned in document order.
            foreach (XmlNode node in doc.SelectNodes("//soap:Envelope/soap:Body/server:AlertsGetAroundWithSpanResponse/server:AlertsGetAroundWithSpanResult/server:AlertOccurrence/server:Time", nsMgr))
            {
                alerts.Add(DateTime.Parse(node.InnerText));
            }
            return alerts;
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public string GetTimelineUrl()
        {
            return "";
        }

        public AlertCategory GetAlertCategory()
        {
            return AlertCategory.UNKNOWN;
        }

        public bool Fires { get { return m_bFires; } set { m_bFires = value; } }
        public bool History { get { return m_bHasHistory; } set { m_bHasHistory = value; } }
        public AlertCategory Category { get { return m_AlertCategory; } set { m_AlertCategory = value; } }
        public string DisplayName { get { return m_strDisplayName; } set { m_strDisplayName = value; } }
        public string Guid { get { return m_strGuid; } set { m_strGuid = value; } }

        /// <summary>
        /// Raises the event with this alert as its argument; when nothing is subscribed, nothing
        /// happens.
        /// </summary>
        internal void FireAlert()
        {
            if (OnAlertReceived != null)
                OnAlertReceived(this);
        }
    }
}
