/*
 * Holds one device's display name, GUID and camera list. Parse fills it from an XML node and Init
 * from given values, and one of them must run before AddCamera, since they create the list.
 */
using System.Collections.Generic;
using System.Xml;

namespace Ocularis
{
    // Class NetDVMSHardwareDevice
    // A hardware device holding the cameras of the NetDVMS Adapter.
    public class NetDVMSHardwareDevice : IHardwareDevice
    {
        private string m_strGuid;
        private string m_strDisplayName;
        private List<ICamera> m_cameras;

        /// <summary>
        /// The display name is fixed to Device. A node without a guid child throws inside the try,
        /// and Parse returns false.
        /// </summary>
        public bool Parse(XmlNode node)
        {
            try
            {
                m_strDisplayName = "Device";
                m_strGuid = node.SelectSingleNode("./guid").InnerText;

                m_cameras = new List<ICamera>();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public void Init(string name, string guid)
        {
            m_strDisplayName = name;
            m_strGuid = guid;

            m_cameras = new List<ICamera>();
        }

        public void AddCamera(ICamera camera)
        {
            m_cameras.Add(camera);
        }

        public IEnumerable<ICamera> GetCameras()
        {
            // Returns the live list, not a copy, so later AddCamera calls show through to callers.
            return m_cameras;
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }
    }

}
