/*
 * XML-serializable settings under the root element "configuration"; EntityID is -1 until a value
 * is assigned.
 */
using System.Xml.Serialization;
namespace SolneDor.VersatileApplicationBase.GenericDVR
{
    [XmlRoot("configuration")]
    public class DMConfig
    {
        public DMConfig()
        {
            EntityID = -1;
        }

        public long EntityID { get; set; }
    }
}
