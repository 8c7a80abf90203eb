using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolWaitEntry : PatrolEntry
    {
        public long Time;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "useDefaultTime")]
        public bool UseDefaultTime;

        public PatrolWaitEntry() :
            this(true)
        {
        }

        public PatrolWaitEntry(long time) :
            this(time, false)
        {
        }

        public PatrolWaitEntry(bool useDefault) :
            this(10000, useDefault)
        {
        }

        public PatrolWaitEntry(long time, bool useDefault)
        {
            Time = time;
            UseDefaultTime = useDefault;
        }
    }
}
