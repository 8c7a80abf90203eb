/*
 * XML-serializable configuration holding one entity ID, which stays -1 until it is set.
 */
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    [XmlRoot("configuration")]
    public class DMConfig
    {
        public long EntityID { get; set; }        

        public DMConfig()
        {
            EntityID = -1;
        }
    }
}
