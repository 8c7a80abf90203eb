/*
 * XmlSerializer mappings for an SZE-scenarios document: a root holding scenario elements, each
 * with name and type attributes and nested zone elements that carry a name. The constructors
 * create empty lists and set Type to "unknown", so these values remain when the document lacks the
 * matching elements or attribute.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    public class Scenario
    {
        public Scenario()
        {
            Zones = new System.Collections.Generic.List<Zone>();
            Type = "unknown";
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlElement("zone")]
        public System.Collections.Generic.List<Zone> Zones { get; set; }
    }

    [XmlRoot("SZE-scenarios")]
    public class SzeScenarios
    {
        public SzeScenarios()
        {
            Scenarios = new System.Collections.Generic.List<Scenario>();
        }

        [XmlElement("SZE-scenario")]
        public System.Collections.Generic.List<Scenario> Scenarios { get; set; }

        /// <summary>
        /// With no name given, the attribute is matched by the property name, Version.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }
    }

    public class Zone
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
