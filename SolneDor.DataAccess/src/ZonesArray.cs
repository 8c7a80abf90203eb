/*
 * XML-serializable wrapper around an untyped Zone list. XmlElement makes each MdbZone item a
 * repeated element rather than a nested array.
 */
namespace SolneDor.DataAccess
{
    using System;
    using System.Collections;
    using System.Xml.Serialization;

    [Serializable]
    public class ZonesArray
    {
        [XmlElement(typeof(MdbZone))] 
        public ArrayList Zone = new ArrayList();
    }
}
