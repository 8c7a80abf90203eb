/*
 * Pairs a path with a list of VirtualRightEntry objects, which is written to XML under named array
 * and item elements.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VirtualRightElement
    {
        public string Path = "Unnnamed";

        [XmlArray("VirtualRightEntries"), XmlArrayItem("VirtualRightEntry", typeof(VirtualRightEntry))]
        public ArrayList VirtualRightEntries = new ArrayList();
    }
}
