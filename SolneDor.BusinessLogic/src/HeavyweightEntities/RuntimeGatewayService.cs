using System.Xml.Serialization;
using SolneDor.Base;
using BL = SolneDor.BusinessLogic.HeavyweightEntities;
using TR = SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRootAttribute(ElementName = "RuntimeSSA")]
    public class RuntimeGatewayService : RuntimeVersatileApplication
    {
        public RuntimeGatewayService()
        {
        }

        public bool UseIpCheck { get; set; } = true;
        public bool UseOnePort;
        public bool UseDisplayAgentTcp;
        public string SoapIP = string.Empty;
        public int SoapPort = 62000;
        public int RtspPort = 9100;
        public int NodeJSPort = 8081;
        public int DisplayAgentTcpPort = 64000;
    }
}
