using System;
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class MotionDetectionResult
    {
        public int Result;

        [XmlArray("ActiveArea")]
        [XmlArrayItem("Area", typeof(MotionDetectionArea))]
        public ArrayList ActiveArea = new ArrayList();

        public MotionDetectionResult()
        {
        }
    }
}
