/*
 * Builds an XML fragment named SIPMessage with event type, caller, callee and time child elements,
 * declaring the xsi and xsd namespaces and omitting the XML declaration.
 */
using System.Text;
using System.Xml;

namespace SolneDor.Controls.SIP
{
    public class SipHeader
    {
        public string CreateSipHeader(int eventType, string caller, string callee, long time)
        {
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8
            };
            var sb = new StringBuilder();
            var writer = XmlWriter.Create(sb, settings);
            writer.WriteStartElement("SIPMessage");
            writer.WriteAttributeString("xmlns", "xsi", "", "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "xsd", "", "http://www.w3.org/2001/XMLSchema");
            writer.WriteElementString("EventType", eventType.ToString());
            writer.WriteElementString("Caller", caller);
            writer.WriteElementString("Callee", callee);
            writer.WriteElementString("Time", time.ToString());
            writer.WriteEndElement();
            // Flush pushes buffered output into the StringBuilder; without it the returned string
            // could be incomplete.
            writer.Flush();
            return sb.ToString();
        }
    }
}
