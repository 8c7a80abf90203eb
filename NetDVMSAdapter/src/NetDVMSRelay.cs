/*
 * Reads one relay from an XML node, keeping its upper-cased guid as id, its text as display name,
 * and the engine host passed in. Open, Close and both Pulse calls hand this relay to the parent
 * adapter, which reads EngineHost and the id from it. Parse must run before those calls, or the
 * adapter reference is null.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS physical relay object.
    /// </summary>

    public class NetDVMSRelay : Ocularis.IRelay, Ocularis.IDevice
    {
        private string m_strGUID;
        private string m_strDisplayName;
        private NetDVMSAdapterImpl m_parentAdapter;
        private string m_strEngineHost;

        public enum OUTPUTVALUE
        {
            LOW=0,
            HIGH=1,
            PULSE=2,
        }

        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        public bool Parse(XmlNode relay, NetDVMSAdapterImpl adapter, string engineHost)
        {
            m_parentAdapter = adapter;

            try
            {
                // Upper-casing makes the id the same whatever case the XML used. A missing guid
                // attribute throws and Parse returns false.
                m_strGUID = relay.Attributes["guid"].Value.ToUpper();
                m_strDisplayName = relay.InnerText;
                m_strEngineHost = engineHost;
                return true;
            }
            catch(Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public string GetID()
        {
            return m_strGUID;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public void Open()
        {
            // Open and Close share one adapter call and differ only in the flag: true here, false
            // in Close.
            m_parentAdapter.SetRelay(this, true);
        }

        public void Close()
        {
            m_parentAdapter.SetRelay(this, false);
        }

        public void Pulse()
        {
            m_parentAdapter.PulseRelay(this);
        }

        public void Pulse(TimeSpan ts)
        {
            // This overload passes the caller's pulse length; the parameterless one leaves the
            // length to the adapter.
            m_parentAdapter.PulseRelay(this, ts);
        }

        /// <summary>
        /// Gives adapter code in this assembly the host that Parse stored for this relay.
        /// </summary>
        internal string EngineHost
        {
            get
            {
                return m_strEngineHost;
            }
        }
    }
}
