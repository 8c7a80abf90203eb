using System;
using System.Xml;
using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// A PTZ preset of a camera, read from its PresetInfo; the recorder moves to it by name, so
    /// the name is also its ID.
    /// </summary>
    public class NetEVSPreset : IPTZPreset, IDevice
    {
        internal NetEVSCamera m_parentCam;
        private string m_strName;

        internal bool Parse(XmlNode node, NetEVSCamera camera, XmlNamespaceManager nsMgr)
        {
            m_parentCam = camera;
            m_strName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
            return m_strName != "error";
        }

        public string GetID()
        {
            return m_strName;
        }

        public string GetDisplayName()
        {
            return m_strName;
        }

        public void Select()
        {
            m_parentCam.InvokePTZPreset(this);
        }
    }
}
