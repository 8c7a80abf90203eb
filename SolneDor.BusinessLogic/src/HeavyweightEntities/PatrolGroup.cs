using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolGroup
    {
        public string Name;

        [XmlElement(typeof(PatrolEntry))]
        [XmlElement(typeof(PatrolControlPointEntry))]
        [XmlElement(typeof(PatrolWaitEntry))]
        [XmlElement(typeof(PatrolActionEntry))]
        [XmlElement(typeof(PatrolCameraEntry))]
        [XmlElement(typeof(PatrolLayoutEntry))]
        [XmlElement(typeof(PatrolLayerEntry))]
        [XmlElement(typeof(PatrolDigitalPresetEntry))]
        public System.Collections.ArrayList PatrolEntries;

        public PatrolGroup() :
            this(string.Empty)
        {
        }

        public PatrolGroup(string name)
        {
            Name = name;
            PatrolEntries = new System.Collections.ArrayList();
        }
    }
}
