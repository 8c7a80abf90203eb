using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    ///     Defines the sequential switching of Pictures with an specifiable time.
    /// </summary>
    [Serializable]
    [XmlRootAttribute(ElementName = "PatrolEntity")]
    public class Patrol : HeavyweightEntity
    {
        public Patrol() :
            this(-1, "Patrol", EntityType.Patrol, (long)RuntimeFunctions.PATROL)
        {
        }

        public Patrol(long id, string name, EntityType type, long mediaID) :
            base(id, name, type, mediaID)
        {
            this.PatrolGroups = new System.Collections.ArrayList();
            this.StartTriggerIDs = new List<long>();
            this.StopTriggerIDs = new List<long>();
            this.DefaultTime = 10000;
        }

        [XmlElement(typeof(bool))]
        public bool EnableLoop;

        [XmlElement(typeof(PatrolGroup))]
        public System.Collections.ArrayList PatrolGroups;

        [XmlElement(typeof(long))]
        public List<long> StartTriggerIDs;

        [XmlElement(typeof(long))]
        public List<long> StopTriggerIDs;

        public long DefaultTime;

        public override bool IsAffectedBy (long entityID)
        {
            if (base.IsAffectedBy(entityID))
                return true;

            foreach (PatrolGroup patrolGroup in this.PatrolGroups)
            {
                foreach (PatrolEntry patrolEntry in patrolGroup.PatrolEntries)
                {
                    if (patrolEntry is PatrolActionEntry && ((PatrolActionEntry)patrolEntry).ActionID == entityID)
                        return true;
                    if (patrolEntry is PatrolLayerEntry && ((PatrolLayerEntry)patrolEntry).LayerID == entityID)
                        return true;
                    if (patrolEntry is PatrolLayoutEntry && ((PatrolLayoutEntry)patrolEntry).LayoutID == entityID)
                        return true;
                    if (patrolEntry is PatrolCameraEntry && ((PatrolCameraEntry)patrolEntry).CameraID == entityID)
                        return true;
                }
            }
            return false;
        }
    }
}
