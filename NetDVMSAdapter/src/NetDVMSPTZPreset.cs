/*
 * Holds one PTZ preset whose display name is the text of its XML node, and hands selection back to
 * the camera given to Parse. Parse must run before Select, because Select calls that stored camera
 * with this preset.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS PTZ Preset object.
    /// </summary>

    public class NetDVMSPTZPreset : Ocularis.IPTZPreset, Ocularis.IDevice
    {
        private NetDVMSCamera m_parentCamera;
        private string m_strDisplayName;
        /// <summary>
        /// GetID returns whatever has been assigned to this public field; Parse does not set it.
        /// </summary>
        public string m_strGUID;

        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        public bool Parse(XmlNode ptzNode, NetDVMSCamera camera)
        {
            m_parentCamera = camera;

            try
            {
                // The whole inner text of the node becomes the name, including the text of any
                // child elements.
                m_strDisplayName = ptzNode.InnerText;
                return true;
            }
            catch(Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public override string ToString()
        {
            // Returning the display name lets lists that render items with ToString show the
            // preset name.
            return this.GetDisplayName();
        }

        public string GetID()
        {
            return m_strGUID;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// Select NetDVMS PTZ Preset.
        /// </summary>
        public void Select()
        {
            m_parentCamera.SelectPTZPreset(this);
        }
    }
}
